/*
 * Asks for a logon account in a modal dialog, then runs "sc config" through ScCommand.Run and
 * reports the outcome in a message box. AskAccount prefills the account with the current user and
 * always returns both values. ConfigureServiceAccount runs sc only after OK with a non-blank
 * account, and Configure counts only exit code 0 as success.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProcessingFramework.Services
{
    /// <summary>
    /// Service configuration through the service control command "sc".
    /// </summary>
    public static class SCM
    {
        #region Fields

        /// <summary>
        /// Thirty seconds, passed to ScCommand.Run: if sc is still running by then, it is killed
        /// and Run returns -1, which counts here as failure.
        /// </summary>
        private const int ConfigTimeoutMs = 30000;

        #endregion

        #region Public methods

        /// <summary>
        /// Asks for the account and password the service shall log on with and, on OK, sets them
        /// with "sc config". A message box tells the result. False when cancelled, when no account
        /// was typed or when sc failed.
        /// </summary>
        public static bool ConfigureServiceAccount(string serviceName)
        {
            string account;
            string password;
            // The account comes back trimmed, so an account of only spaces counts as empty and sc
            // is not run.
            if (!AskAccount(serviceName, out account, out password) || account.Length == 0)
                return false;

            string output;
            if (Configure(serviceName, account, password, out output))
            {
                MessageBox.Show("The service \"" + serviceName + "\" now logs on as \"" + account + "\".\n" +
                    "The change takes effect when the service is started again.",
                    "Service account", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            // output holds the combined standard output and error of sc, or the exception message
            // or timeout note from ScCommand.Run.
            MessageBox.Show("The service account could not be changed.\n\n" + output,
                "Service account", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        #endregion

        #region Private methods

        private static bool Configure(string serviceName, string account, string password, out string output)
        {
            // "obj=" and "password=" go as separate arguments before their values; on Windows,
            // Quote leaves them bare and quotes only values with spaces, tabs or quotes, so a
            // password "a b" is sent as "a b" in double quotes.
            return ScCommand.Run(ConfigTimeoutMs, out output, "config", serviceName, "obj=", account, "password=", password) == 0;
        }

        /// <summary>
        /// The modal dialog: account and masked password, OK and Cancel. False when cancelled.
        /// </summary>
        private static bool AskAccount(string serviceName, out string account, out string password)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = "Service account - " + serviceName;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.ClientSize = new Size(340, 118);

                Label lblAccount = new Label { Text = "Account:", Location = new Point(12, 15), AutoSize = true };
                TextBox txtAccount = new TextBox { Location = new Point(100, 12), Width = 228 };
                txtAccount.Text = Environment.UserDomainName + "\\" + Environment.UserName;
                Label lblPassword = new Label { Text = "Password:", Location = new Point(12, 45), AutoSize = true };
                TextBox txtPassword = new TextBox { Location = new Point(100, 42), Width = 228, PasswordChar = '*' };
                Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 80), Width = 75 };
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 80), Width = 75 };

                dialog.Controls.AddRange(new Control[] { lblAccount, txtAccount, lblPassword, txtPassword, btnOk, btnCancel });
                dialog.AcceptButton = btnOk;
                dialog.CancelButton = btnCancel;

                bool ok = dialog.ShowDialog() == DialogResult.OK;
                // The fields are read inside the using block, before the dialog and its text boxes
                // are disposed, and are assigned even when the dialog was cancelled.
                account = txtAccount.Text.Trim();
                password = txtPassword.Text;
                return ok;
            }
        }

        #endregion
    }
}
