/*
 * Static helpers for the message boxes used across the dialogs, all titled with the shared
 * AppTitle, plus a file-name check.
 */
namespace CM_PDF2CADDYTIFF
{
    using System;
    using System.Windows.Forms;
    using System.IO;

    public class Utils
    {
        /// <summary>
        /// Returns true when the name contains no character the platform forbids in file names; an
        /// empty name passes.
        /// </summary>
        public static bool IsValidFileName(string fileName)
        {
            char[] invalids = System.IO.Path.GetInvalidFileNameChars();
            return (fileName.IndexOfAny(invalids) < 0);
        }

        public Utils()
        { 
        
        }

        /// <summary>
        /// Sets AppTitle to empty before any static member is first used; ProfileSettings later
        /// sets it to "PDF2TIFF".
        /// </summary>
        static Utils()
        {
            Utils.AppTitle = "";
        }

        public static string AppTitle { get; set; }

        public static void DisplayMessage(string message)
        {
            MessageBox.Show(message, Utils.AppTitle);
        }

        /// <summary>
        /// Appends each message down the inner-exception chain on its own line: with text "Cannot
        /// save X - ", outer message "A" and inner "B", the box shows "Cannot save X - ", "A" and
        /// "B" on three lines.
        /// </summary>
        public static void DisplayError(string error, Exception ex)
        {
            string msg = error;
            while (ex != null)
            {
                msg += "\r\n" + ex.Message;
                ex = ex.InnerException;
            }
            MessageBox.Show(msg, Utils.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true only when Yes is clicked.
        /// </summary>
        public static bool AskYesNo(string question)
        {

            DialogResult dr = MessageBox.Show(question, Utils.AppTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return (dr == DialogResult.Yes);

        }
              

    }
}
