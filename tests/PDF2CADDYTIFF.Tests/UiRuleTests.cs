/*
 * Checks the profile dialog's field rules and the service-state parser, each test writing only
 * under a fresh folder. The dialog test clears every field and then fixes them one at a time, so
 * each call to Check shows the next rule to fail. It then edits existing profiles to cover
 * renames. The second test feeds sample STATE lines to ParseState.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CM_PDF2CADDYTIFF;
using ProcessingFramework.Services;
using Xunit;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// The rules the desktop program's pages rest on: the profile dialog's checks and the service
    /// state read from sc.
    /// </summary>
    public class UiRuleTests
    {
        /// <summary>
        /// Each test gets its own empty folder, and all profile files are written under it.
        /// </summary>
        readonly string root = TestFiles.NewFolder();

        /// <summary>
        /// Runs the dialog's checks and returns the message they showed, or "" when they passed.
        /// </summary>
        static string Check(ProfileSettings dialog)
        {
            // Check asserts that validateFields returns true exactly when no message was shown.
            // SingleOrDefault throws on two or more messages, so each run must stop at its first
            // failed rule.
            bool valid = false;
            // An empty answer array is passed because the validation rules shown here only report
            // a message and never ask a question.
            Ui.Answering(() => valid = dialog.validateFields(), new DialogResult[0]);
            Assert.Equal(valid, Ui.Messages.Count == 0);
            return Ui.Messages.SingleOrDefault() ?? "";
        }

        [Fact]
        public void ProfileDialogChecksNameResolutionFormatAndArchiveFolderInOrder()
        {
            // profilesFolder is static, so it is set before any dialog or profile is created.
            // Profile files then land in this test's folder.
            ConverterProfile.profilesFolder = Path.Combine(root, "Profiles");
            Ui.Run(() =>
            {
                using (ProfileSettings dialog = new ProfileSettings(true, false, new[] { "Default" }, "New profile"))
                {
                    dialog.Show();
                    ComboBox dpi = Ui.Field<ComboBox>(dialog, "cmbDpiConversion");
                    ComboBox format = Ui.Field<ComboBox>(dialog, "cmbFormatPage");
                    TextBox archive = Ui.Field<TextBox>(dialog, "txtBoxArchiveFolder");
                    // Every field starts out invalid, and each later assignment fixes exactly one
                    // of them. This shows the order of the rules: name, then DPI, then format,
                    // then archive folder.
                    dpi.SelectedIndex = -1;
                    format.SelectedIndex = -1;
                    Ui.Field<RadioButton>(dialog, "radioButtonArchiveInput").Checked = true;
                    archive.Text = "";

                    // A name of only whitespace counts as empty.
                    dialog.TextProfileName = " ";
                    Assert.Equal("Please type a profile name.", Check(dialog));
                    dialog.TextProfileName = "a/b";
                    Assert.Equal("The profile name contains characters that are not allowed in a file name.", Check(dialog));
                    // Only "Default" is in the names list, so the match ignores case.
                    dialog.TextProfileName = "default";
                    Assert.Equal("A profile with this name already exists. Please type a different profile name.", Check(dialog));
                    dialog.TextProfileName = "Plan";
                    Assert.Equal("Please select a resolution (DPI).", Check(dialog));
                    dpi.SelectedItem = "600";
                    Assert.Equal("Please select a page format.", Check(dialog));
                    format.SelectedItem = "Letter";
                    Assert.Equal("Please type an archive folder.", Check(dialog));
                    archive.Text = Path.Combine(root, "missing");
                    Assert.Equal("The archive folder does not exist.", Check(dialog));
                    // root exists, so every rule now passes and Check returns "".
                    archive.Text = root;
                    Assert.Equal("", Check(dialog));
                }

                // An edited profile may keep its own name, but Default keeps its name.
                ConverterProfile.CreateDefaultProfile();
                // When editing, the profile's current name is not reported as a duplicate.
                using (ProfileSettings dialog = new ProfileSettings(false, true, new[] { "Default" }, "Default"))
                {
                    dialog.Show();
                    Assert.Equal("", Check(dialog));
                    dialog.TextProfileName = "Renamed";
                    // Clicking OK runs the checks plus the rename rule. A rejected click leaves
                    // DialogResult not OK, so the dialog stays open.
                    Ui.Answering(() => ((Button)dialog.Controls.Find("btnOK", true).Single()).PerformClick(), new DialogResult[0]);
                    Assert.Equal("The Default profile cannot be renamed.", Ui.Messages.Single());
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                }

                // Nor may it take another profile's name, and a rename whose save fails keeps the
                // profile and the dialog open.
                new ConverterProfile().CreateProfile("Plan");
                // A directory named Taken.xml sits where the renamed profile file would be
                // written, so saving it fails.
                Directory.CreateDirectory(Path.Combine(root, "Profiles", "Taken.xml"));
                using (ProfileSettings dialog = new ProfileSettings(false, true, new[] { "Default", "Plan" }, "Plan"))
                {
                    dialog.Show();
                    dialog.TextProfileName = "default";
                    Assert.Equal("A profile with this name already exists. Please type a different profile name.", Check(dialog));
                    dialog.TextProfileName = "Taken";
                    Ui.Answering(() => ((Button)dialog.Controls.Find("btnOK", true).Single()).PerformClick(), new DialogResult[0]);
                    Assert.StartsWith("Cannot save the profile Taken", Ui.Messages.Single());
                    Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
                    // The failed rename leaves Plan.xml in place.
                    Assert.True(File.Exists(Path.Combine(root, "Profiles", "Plan.xml")));
                }
            });
        }

        [Fact]
        public void ServiceStateIsReadFromTheStateLineOfScQuery()
        {
            // ParseState returns the number after "STATE :", for example 4 for RUNNING.
            Assert.Equal(4, ServiceStatusMon.ParseState("SERVICE_NAME: X\n        STATE              : 4  RUNNING\n"));
            Assert.Equal(1, ServiceStatusMon.ParseState("SERVICE_NAME: X\n        STATE              : 1  STOPPED\n"));
            Assert.Equal(2, ServiceStatusMon.ParseState("        STATE              : 2  START_PENDING\n"));
            // Real sc output for an unknown service has no STATE line, and ParseState then returns
            // 0.
            Assert.Equal(0, ServiceStatusMon.ParseState(TestFiles.Sc("query", "NoSuchService")));
        }
    }
}
