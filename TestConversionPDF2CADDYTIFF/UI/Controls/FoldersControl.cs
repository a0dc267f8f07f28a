/*
 * Lets the user pick and open an input and an output folder through two text boxes. Init copies
 * the app's folders into the boxes, the browse buttons replace a box's text with a folder chosen
 * in a dialog, and the open buttons pass a box's text to Process.Start. The two properties read
 * the boxes back trimmed, and nothing here writes the folders to the app.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using ProcessingFramework;
using CM_PDF2CADDYTIFF;
using NETCommon.UI.Utils;
using System.IO;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    public partial class FoldersControl : UserControl
    {
        CM_PDF2CADDYTIFFApp app;

        public FoldersControl()
        {
            InitializeComponent();
        }

        public string InputFolder
        {
            get
            {
                // Surrounding whitespace is dropped, so a box holding only spaces gives an empty
                // string.
                return txtInputFolder.Text.Trim();
            }
        }
        public string OutputFolder
        {
            get
            {
                return txtOutputFolder.Text.Trim();
            }
        }

        public void Init(CM_PDF2CADDYTIFFApp app)
        {
            this.app = app;

            txtInputFolder.Text = app.InputFolder;
            txtOutputFolder.Text = app.OutputFolder;
        }


        /// <summary>
        /// Returns the chosen path, or an empty string on cancel; the dialog starts at the initial
        /// folder only when that is non-empty and exists.
        /// </summary>
        string SelectFolder(string initialFolder)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (!String.IsNullOrEmpty(initialFolder))
                    if (Directory.Exists(initialFolder))
                        dialog.SelectedPath = initialFolder;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return "";
            
                return dialog.SelectedPath;
            }
        }

        void ProcessSelectedFolder(TextBox textBox)
        {
            string folder = SelectFolder(textBox.Text);
            if (String.IsNullOrEmpty(folder))
                return;

            // Reached only after a real pick, so cancelling leaves the box unchanged.
            textBox.Text = folder;

        }

        void OpenFolderInExplorer(string folderPath)
        {
            try
            {
                // The using disposes the returned Process, and a null result is allowed; any
                // exception, such as for a blank or missing path, is swallowed.
                using (Process.Start(folderPath))
                {
                }
            }
            catch 
            {
            }
        }

        void ProcessOpenFolderInExplorer(TextBox textBox)
        {
            OpenFolderInExplorer(textBox.Text);
        }

        void btnOpenInput_Click(object sender, EventArgs e)
        {
            ProcessOpenFolderInExplorer(txtInputFolder);
        }

        void btnOpenOutput_Click(object sender, EventArgs e)
        {
            ProcessOpenFolderInExplorer(txtOutputFolder);
        }

        void btnBrowseInput_Click(object sender, EventArgs e)
        {
            ProcessSelectedFolder(txtInputFolder);
        }

        void btnBrowseOutput_Click(object sender, EventArgs e)
        {
            ProcessSelectedFolder(txtOutputFolder);
        }
    }
}
