/*
 * Edits one converter profile in a modal dialog and stores it as an XML file named after the
 * profile in ConverterProfile.profilesFolder. The constructor records the incoming name and mode.
 * OnLoad reads the existing file into Profile, except for a new profile, and copies its values
 * into the controls. OnOK runs from the base dialog's OK button: it validates the fields, copies
 * them back into Profile and writes the file. The dialog closes with OK only when OnOK returns
 * true.
 */
namespace CM_PDF2CADDYTIFF
{
    using System;
    using System.Windows.Forms;
    using System.Xml;
    using System.IO;

    using CM_PDF2CADDYTIFF.Properties;

    public partial class ProfileSettings : BasicDialogFrm
    {
        #region Members
        /// <summary>
        /// Existing profile names, checked without regard to case in validateFields; the array must
        /// be set whenever validation reaches the duplicate check.
        /// </summary>
        private string[] names;
        /// <summary>
        /// True for a new profile, whose name may match no entry in names at all.
        /// </summary>
        private bool newProfile;
        private bool editProfile;

        public ConverterProfile Profile { get; set; }


        /// <summary>
        /// Reads trim surrounding whitespace, so "  Scan " is handled as "Scan"; writes store the
        /// value as given.
        /// </summary>
        public string TextProfileName
        {
            get
            {
                return this.textProfileName.Text.Trim();
            }
            set
            {
                this.textProfileName.Text = value;
            }
        }
    #endregion Members

        /// <summary>
        /// Name the profile had when the dialog opened; OnOK compares against it to spot renames
        /// and to find the old file.
        /// </summary>
        private string currentProfile = "";

        public ProfileSettings(bool newP, bool editP,string[] names,string profileName):base()
        {
            InitializeComponent();
            Utils.AppTitle = "PDF2TIFF";
            
            if (this.Profile == null)
            {
                this.Profile = new ConverterProfile();
            }
            currentProfile = profileName;
            this.Profile.Name = profileName;
            // The window title set here is what OnLoad tests to decide whether to read a file;
            // when both flags are true the edit title wins, since it is assigned last.
            if (newP)
            {
                this.Text = "New Profile";
                this.newProfile = newP;
            }
            if (editP)
            {
                this.Text = "Edit Profile";
                this.editProfile = editP;
            }
            this.names = names;
            this.TextProfileName = profileName;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            XmlDocument xmldoc = new XmlDocument();
            // A new profile has no file yet, so only the other modes read
            // profilesFolder/<name>.xml. A load failure is reported and the controls then show
            // whatever Profile holds.
            if (this.Text != "New Profile")
            {
                try
                {
                    xmldoc.Load(Path.Combine(ConverterProfile.profilesFolder, this.TextProfileName + ".xml"));
                    Profile.LoadXML(xmldoc.DocumentElement);
                }
                catch (Exception ex)
                {
                    Utils.DisplayError(Properties.Resources.strNotLoadProfile + " " + this.TextProfileName + " - ", ex);
                }
            }
            // The name from the loaded file replaces the one set in the constructor. The DPI is
            // matched as text, so a value of 300 selects only an item "300"; a missing selection
            // is caught later by validateFields.
            this.TextProfileName = this.Profile.Name;
            this.cmbDpiConversion.SelectedItem = this.Profile.ConversionPdf2ImageDpi.ToString();
            this.cmbFormatPage.SelectedItem = this.Profile.PageFormat;
            this.radioButtonDeleteInput.Checked = this.Profile.DeleteInput;
            this.radioButtonArchiveInput.Checked = this.Profile.ArchiveInput;
            this.txtBoxArchiveFolder.Text = this.Profile.ArchiveFolder;
            this.chkMakeSubfolderForeachFile.Checked = this.Profile.MakeSubfolderEachFile;
            this.rdbBetterQuality.Checked = this.Profile.BetterQuality;
            this.rdbSmallerFiles.Checked = this.Profile.SmallerFiles;

            
        }

        /// <summary>
        /// Checks in order and stops at the first failure, showing a message and focusing that
        /// control: a name is present, usable as a file name and not taken, a DPI and a page format
        /// are chosen, and, when archiving, the archive folder exists. Returns true only when all
        /// checks pass.
        /// </summary>
        public bool validateFields()
        {
            string trimmedName = this.textProfileName.Text.Trim();
            if (string.IsNullOrEmpty(trimmedName))
            {
                Utils.DisplayMessage("Please type a profile name.");
                this.textProfileName.Focus();
                return false;
            }

            if (!Utils.IsValidFileName(trimmedName))
            {
                Utils.DisplayMessage(Resources.strInvalidCharsProfilename);
                this.textProfileName.Focus();
                return false;
            }

            // Example: if names holds "Scan", typing "scan" for a new profile sets duplicateName
            // and is rejected, while editing "Scan" and saving it as "SCAN" passes the check
            // below.
            bool duplicateName = false;
            string selectedProfile = textProfileName.Text.Trim();
            if (selectedProfile.Length > 0)
            {
                foreach (string p in this.names)
                {
                    if (p.ToLower() == textProfileName.Text.Trim().ToLower())
                    {
                        duplicateName = true;
                        break;
                    }
                }
            }
            // A duplicate is rejected for a new profile, and for an edited one unless it is its own
            // name, which is already in names.
            if (duplicateName && (this.newProfile || currentProfile.ToLower() != selectedProfile.ToLower()))
            {
                Utils.DisplayMessage(Resources.strTypeDifferentProfilename);
                this.textProfileName.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(this.textProfileName.Text))
            {
                Utils.DisplayMessage(Resources.strTypeProfilename);
                this.textProfileName.Focus();
                return false;
            }
            if (this.cmbDpiConversion.SelectedItem == null || string.IsNullOrEmpty(this.cmbDpiConversion.SelectedItem.ToString()))
            {
                Utils.DisplayMessage(Resources.strSelectDPI);
                this.cmbDpiConversion.Focus();
                return false;
            }
            if (this.cmbFormatPage.SelectedItem == null || string.IsNullOrEmpty(this.cmbFormatPage.SelectedItem.ToString()))
            {
                Utils.DisplayMessage(Resources.strSelectDitherMethod);
                this.cmbFormatPage.Focus();
                return false;

            }
            // The archive folder is checked only when archiving is chosen; with delete selected,
            // any text in it is not checked.
            if (this.radioButtonArchiveInput.Checked)
            {
                if (this.txtBoxArchiveFolder.Text == "")
                {
                    Utils.DisplayMessage(Resources.strTypeArchiveFolder);
                    this.txtBoxArchiveFolder.Focus();
                    return false;
                }
                if (this.txtBoxArchiveFolder.Text != "")
                {
                    // The folder must already exist; nothing here creates it.
                    if (!Directory.Exists(this.txtBoxArchiveFolder.Text))
                    {
                        Utils.DisplayMessage(Resources.strArchivePathWrong);
                        this.txtBoxArchiveFolder.Focus();
                        return false;
                    }
                }
            }
            return true;

        }


        /// <summary>
        /// Lets through digits, backspace (character 8) and '.'; every other key is suppressed by
        /// marking it handled.
        /// </summary>
        private void textBoxNum_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (!Char.IsNumber(e.KeyChar) && !((int)e.KeyChar == 8) && !(e.KeyChar == '.'))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs when OK is clicked; returning false leaves the dialog open with the user's edits.
        /// </summary>
        protected override bool OnOK()
        {
            if (!validateFields())
            {
                return false;
            }
            // A profile opened as "default" in any case may change only its letter case: "Default"
            // to "DEFAULT" passes, "Default" to "Default2" is refused.
            if (currentProfile.ToLower() == "default" && currentProfile.ToLower() != this.TextProfileName.ToLower())
            {
                Utils.DisplayMessage(Resources.strDefaultNotRenamed);
                this.textProfileName.Focus();
                return false;
            }
            // Profile takes the edited values before the file is written, so after a failed save
            // it already holds them while the dialog stays open.
            this.Profile.Name = this.TextProfileName;
            this.Profile.ConversionPdf2ImageDpi =  Int32.Parse(this.cmbDpiConversion.SelectedItem.ToString());
            this.Profile.PageFormat = this.cmbFormatPage.SelectedItem.ToString();
            this.Profile.DeleteInput = this.radioButtonDeleteInput.Checked;
            this.Profile.ArchiveInput = this.radioButtonArchiveInput.Checked;
            this.Profile.ArchiveFolder = this.txtBoxArchiveFolder.Text;
            this.Profile.MakeSubfolderEachFile = this.chkMakeSubfolderForeachFile.Checked;
            this.Profile.BetterQuality = this.rdbBetterQuality.Checked;
            this.Profile.SmallerFiles = this.rdbSmallerFiles.Checked;
            
            // SaveXML receives this document and an empty settings element to fill.
            XmlDocument xmldoc = new XmlDocument();
            XmlElement root = xmldoc.CreateElement("settings");

            try
            {
                if (validateFields())
                {
                    this.Profile.SaveXML(xmldoc, root);
                }
                // On rename the old file is removed so only one file remains: after the new one is
                // written, so a failed save loses nothing, or before it on a change of case only,
                // since where names ignore case both name the same file. File.Delete does not throw
                // when that file is absent.
                bool sameFile = currentProfile.ToLower() == this.TextProfileName.ToLower();
                // Example: "Scan" renamed to "scan" deletes Scan.xml, then saves scan.xml; renamed
                // to "Photo" saves Photo.xml, then deletes Scan.xml; an unchanged "Scan" saves
                // Scan.xml over itself and deletes nothing.
                if (currentProfile != this.TextProfileName && sameFile)
                    File.Delete(Path.Combine(ConverterProfile.profilesFolder, currentProfile + ".xml"));
                xmldoc.Save(Path.Combine(ConverterProfile.profilesFolder , this.TextProfileName + ".xml"));
                if (!sameFile)
                {
                    File.Delete( Path.Combine(ConverterProfile.profilesFolder ,currentProfile + ".xml"));
                }
            }
            catch (Exception ex)
            {
                // The error is reported and the dialog stays open, so nothing counts as saved.
                Utils.DisplayError(Properties.Resources.strCanNotSaveProfile + " " + this.TextProfileName + " - ", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancelling the folder picker keeps the text already in the box.
        /// </summary>
        private void buttonBrowseArchiveFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fldBrowserDlg = new FolderBrowserDialog();
            if (fldBrowserDlg.ShowDialog() == DialogResult.OK)
            {
                this.txtBoxArchiveFolder.Text = fldBrowserDlg.SelectedPath;
            }
        }

        /// <summary>
        /// The folder box and browse button are usable only while archiving is chosen; this also
        /// runs when OnLoad changes the radio button's state.
        /// </summary>
        private void radioButtonArchiveInput_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonArchiveInput.Checked)
            {
                this.txtBoxArchiveFolder.Enabled = true;
                this.btnBrowseArchiveFolder.Enabled = true;
            }
            else
            {
                this.txtBoxArchiveFolder.Enabled = false;
                this.btnBrowseArchiveFolder.Enabled = false;
            }
        }



    }
}
