/*
 * A user control lists converter profiles in a grid, lets the user create, copy, edit and delete
 * them, and marks exactly one as the default through the checkbox column. Init loads the profiles
 * into profilesList, binds the grid through a BindingSource and arms SingleCheck. Before Init,
 * checkbox clicks do nothing. The button handlers act on profile files through ConverterProfile
 * and then update the BindingSource, so the grid and the files on disk change together.
 * SingleCheck keeps the default flag unique by rewriting every profile's XML file whenever a
 * checkbox is ticked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using CM_PDF2CADDYTIFF;
using TestConversionPDF2CADDYTIFF.Properties;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    public partial class ProfilesControl : UserControl
    {

        /// <summary>
        /// Backing list for the grid's BindingSource; RefreshItems clears and refills this same
        /// instance, so the binding source never needs a new data source.
        /// </summary>
        private List<ConverterProfile> profilesList = new List<ConverterProfile>();

        public ProfilesControl()
        {
            InitializeComponent();

        }



        /// <summary>
        /// Returns the name in the first row whose checkbox column holds true, or "Default" when no
        /// row is checked or the grid is empty.
        /// </summary>
        public string GetCurrentDefaultProfile() {
            string res = "Default";

            for (int i = 0; i < gridProfiles.Rows.Count; i++)
            {
                bool isDefault = (bool)gridProfiles[0, i].Value;
                if (isDefault) {
                    res = (string)gridProfiles["NameColumn", i].Value;
                    break;
                }
            }
            return res;
        }


        /// <summary>
        /// Must run before the checkbox column does anything, because it is the only place outside
        /// SingleCheck that arms singleCheckArmed.
        /// </summary>
        public void Init(CM_PDF2CADDYTIFFApp app)
        {
            try
            {
                profilesList.AddRange(ConverterProfile.GetProfiles());
                BindingSource bindingSource = new BindingSource();
                bindingSource.DataSource = profilesList;
                singleCheckArmed = true;
                // With auto-generation off, only the two designer columns appear, bound to the
                // isDefault and Name properties.
                gridProfiles.AutoGenerateColumns = false;
                gridProfiles.DataSource = bindingSource;
                // Called with null arguments only to set the Edit and Delete buttons' enabled
                // state for the initial selection.
                gridProfiles_SelectionChanged(null, null);
            }
            catch (Exception ex) { Utils.DisplayError("Cannot load the profiles - ", ex); }
        }

        /// <summary>
        /// Returns null when nothing is selected, when the row holds no ConverterProfile, or when
        /// reading the selection throws; MultiSelect is off, so at most one row is selected.
        /// </summary>
        private ConverterProfile GetSelectedProfile()
        {
            try
            {
                if (gridProfiles.SelectedRows.Count == 0) { return null; }
                return gridProfiles.SelectedRows[0].DataBoundItem as ConverterProfile;
            }
            catch
            {
                return null;
            }
        }

        private string[] GetAllProfiles()
        {
            string[] list = new string[gridProfiles.Rows.Count];

            for (int i = 0; i < gridProfiles.Rows.Count; i++)
            {
                list[i] = gridProfiles.Rows[i].DataBoundItem as string;
            }
            return list;
        }

        /// <summary>
        /// Returns false when name already appears in names, ignoring case, so "new profile"
        /// clashes with "New profile"; an empty array always returns true.
        /// </summary>
        private bool CheckName(string name, string[] names)
        {
            foreach (string item in names)
            {
                if (item.ToLower() == name.ToLower())
                    return false;
            }
            return true;
        }

        private void buttonNewProfile_Click(object sender, EventArgs e)
        {
            ConverterProfile profile = new ConverterProfile();

            BindingSource bindingSource = gridProfiles.DataSource as BindingSource;

            // Existing names are read from ConverterProfile.GetProfiles, not from the grid.
            List<string> names = new List<string>();
            if(ConverterProfile.GetProfiles() != null && ConverterProfile.GetProfiles().Length > 0){
                foreach (ConverterProfile item in ConverterProfile.GetProfiles())
                {
                    names.Add(item.Name);
                }
            }
            string name = "New profile";
            if (!CheckName(name, names.ToArray()))
            {                
                // Suffixes are tried from 1 upward until one is free: if "New profile" and "New
                // profile(1)" exist, the result is "New profile(2)".
                for (int i = 1; ; i++)
                {
                    name = "New profile" + "(" + i.ToString() + ")";
                    if (CheckName(name, names.ToArray())) { break; }

                }
            }
            

                using (ProfileSettings settingsForm = new ProfileSettings(true, false, names.ToArray(), name))
                {
                    ConverterProfile newProfile;
                    settingsForm.TextProfileName = name;
                    if (settingsForm.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // The profile is created under the name returned by the dialog, which
                            // may differ from the suggested one, and is then read back from its
                            // file so the grid shows what was saved.
                            profile.CreateProfile(settingsForm.TextProfileName);
                            newProfile = new ConverterProfile();
                            newProfile.FromFile(settingsForm.TextProfileName);
                            bindingSource.Add(newProfile);
                            bindingSource.ResetItem(bindingSource.IndexOf(newProfile));
                        }
                        catch (Exception ex)
                        {
                            Utils.DisplayError(Resources.strCanNotCreateProfile + " " + settingsForm.TextProfileName + " - ", ex);
                        }
                    }
                }
            
        }

        /// <summary>
        /// After the dialog closes, RefreshItems reloads every profile from disk, so changes saved
        /// by the dialog appear even when ProcessEdit only redraws one row.
        /// </summary>
        private void buttonEditProfile_Click(object sender, EventArgs e)
        {
            ConverterProfile profile = GetSelectedProfile();
            ProcessEdit(profile);
            RefreshItems();
        }

        /// <summary>
        /// Does nothing for a null profile. On OK it redraws the edited row; ResetCurrentItem runs
        /// whatever the dialog result.
        /// </summary>
        private void ProcessEdit(ConverterProfile profile) {
            if (profile == null) { return; }
            BindingSource bindingSource = gridProfiles.DataSource as BindingSource;

            List<string> names = new List<string>();

            if (ConverterProfile.GetProfiles() != null && ConverterProfile.GetProfiles().Length > 0)
            {
                foreach (ConverterProfile item in ConverterProfile.GetProfiles())
                {
                    names.Add(item.Name);
                }
            }
            using (ProfileSettings settingsForm = new ProfileSettings(false, true, names.ToArray(), profile.Name))
            {
                if (settingsForm.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        bindingSource.ResetItem(bindingSource.IndexOf(profile));
                    }
                    catch (Exception ex)
                    {
                        Utils.DisplayError(Resources.strCanNotModifyProfile + " " + profile + " - ", ex);
                    }
                }
            }
            bindingSource.ResetCurrentItem();
        }

        private void buttonDeleteProfile_Click(object sender, EventArgs e)
        {
            ConverterProfile profile = new ConverterProfile();
            ConverterProfile selectedProfile = GetSelectedProfile();
            if (selectedProfile == null) { return; }
            // The profile named "default", in any letter case, can never be deleted.
            if (selectedProfile.Name.ToLower() == "default")
            {
                Utils.DisplayMessage(Resources.strDefaultCanNotDelete);
                return;
            }
            if (Utils.AskYesNo(Resources.strConfirmDeleteProfile + " " + selectedProfile.Name))
            {
                try
                {
                    // The file is deleted first; if that throws, the grid is left unchanged and
                    // the error is shown.
                    profile.DeleteProfile(selectedProfile.Name);

                    BindingSource bindingSource = gridProfiles.DataSource as BindingSource;
                    bindingSource.Remove(selectedProfile);
                    // If no row is named "default", index stays 0 and the first row becomes the
                    // default.
                    int index = 0;
                    for (int i = 0; i < gridProfiles.Rows.Count; i++)
                    {
                        string cellValue = (string)gridProfiles["NameColumn", i].Value;
                        if (cellValue.ToLower() == "default") { index = i; break; }
                    }
                    this.gridProfiles[0, index].Value = true;
                    // SingleCheck clears the old default, in the grid and in its file.
                    SingleCheck(new DataGridViewCellEventArgs(0, index));

                    // Default's file is loaded again and saved with IsDefault set, so its flag is
                    // written even when the guard made SingleCheck return early.
                    ConverterProfile defaultProfile = new ConverterProfile();
                    defaultProfile.FromFile("Default");
                    defaultProfile.IsDefault = true;
                    XmlDocument document = new XmlDocument();
                    XmlElement xmlNode = document.CreateElement("settings");
                    defaultProfile.SaveXML(document, xmlNode);
                    string fileName = Path.Combine(ConverterProfile.profilesFolder, "Default" + ".xml");
                    document.Save(fileName);

                }
                catch (Exception ex)
                {
                    Utils.DisplayError(Resources.strCanNotDeleteProfile + " " + selectedProfile + " - ", ex);
                }
            }
        }

        /// <summary>
        /// Edit and Delete are enabled only while a profile row is selected.
        /// </summary>
        private void gridProfiles_SelectionChanged(object sender, EventArgs e)
        {
            ConverterProfile profile = GetSelectedProfile();
            btnDeleteProfile.Enabled = profile != null;
            btnEditProfile.Enabled = profile != null;
        }


        bool singleCheckArmed = false;
        /// <summary>
        /// Re-entrancy guard: the handler writes checkbox values itself, and while singleCheckArmed
        /// is false any nested call returns at once. It starts false and only Init sets it true, so
        /// clicks before Init do nothing.
        /// </summary>
        private void SingleCheck(DataGridViewCellEventArgs e) {
            if (singleCheckArmed == false) { return; }
            singleCheckArmed = false;
            try
            {

                // Only clicks on the checkbox column of a data row count; header clicks arrive
                // with RowIndex -1 and are ignored.
                int columnIndex = e.ColumnIndex;
                if (columnIndex == 0 && e.RowIndex >= 0)
                {
                    DataGridViewRow row = gridProfiles.Rows[e.RowIndex];
                    DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)row.Cells[columnIndex];
                    // EditedFormattedValue is read because, during a content click, a checkbox
                    // cell's Value still holds the state from before the click.
                    bool check = (bool)cell.EditedFormattedValue;
                    if (check)
                    {
                        // Each profile's file is its Name plus ".xml" inside
                        // ConverterProfile.profilesFolder.
                        string fileName = Path.Combine(ConverterProfile.profilesFolder, (string)gridProfiles["NameColumn", e.RowIndex].Value + ".xml");

                        this.gridProfiles[e.ColumnIndex, e.RowIndex].Value = check;
                        ConverterProfile checkedProfile = new ConverterProfile();
                        // The profile is reloaded from its file and saved again with only
                        // IsDefault changed, so its other settings keep their on-disk values.
                        checkedProfile.FromFile((string)gridProfiles["NameColumn", e.RowIndex].Value);
                        checkedProfile.IsDefault = check;
                        XmlDocument checkedDocument = new XmlDocument();
                        XmlElement checkedNode = checkedDocument.CreateElement("settings");
                        checkedProfile.SaveXML(checkedDocument, checkedNode);
                        checkedDocument.Save(fileName);
                        // Every other row is unticked and its file rewritten, so one tick costs
                        // one file write per profile: with five profiles, five files are saved.
                        for (int i = 0; i < gridProfiles.Rows.Count; i++)
                        {
                            if (i != e.RowIndex)
                            {
                                this.gridProfiles[columnIndex, i].Value = !check;
                                ConverterProfile otherProfile = new ConverterProfile();
                                otherProfile.FromFile((string)gridProfiles["NameColumn", i].Value);
                                otherProfile.IsDefault = !check;
                                XmlDocument otherDocument = new XmlDocument();
                                XmlElement otherNode = otherDocument.CreateElement("settings");
                                otherProfile.SaveXML(otherDocument, otherNode);
                                fileName = Path.Combine(ConverterProfile.profilesFolder, (string)gridProfiles["NameColumn", i].Value + ".xml");
                                otherDocument.Save(fileName);
                            }

                        }
                    }
                    else
                    {
                        // Unticking is undone by writing true back, so the user cannot leave the
                        // grid without a default; a new default comes only from ticking another
                        // row.
                        this.gridProfiles[e.ColumnIndex, e.RowIndex].Value = !check;
                    }
                }
            }
            catch(Exception err) {
                // Errors are shown in a message box and the guard is re-armed below, so one failed
                // save does not block later clicks.
                MessageBox.Show(err.Message);
            }
            singleCheckArmed = true;
        }


        /// <summary>
        /// Double-clicking a checkbox runs the default logic again before the edit dialog opens;
        /// any exception from opening the editor is swallowed.
        /// </summary>
        private void gridProfiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Handles a double-click on the checkbox column the same way as a single click.
            SingleCheck(e);
           
            try
            {
                if (e.RowIndex >= 0)
                {
                    // The row's bound item is edited directly, not the selected row, so a
                    // double-click opens the profile that was clicked.
                    ConverterProfile profile = gridProfiles.Rows[e.RowIndex].DataBoundItem as ConverterProfile;
                    ProcessEdit(profile);
                }
            }
            catch
            {
            }
        }

        private void btnCopyProfile_Click(object sender, EventArgs e)
        {
            ConverterProfile profile = new ConverterProfile();

            BindingSource bindingSource = gridProfiles.DataSource as BindingSource;

            // Names are gathered before the selection check; with no selection the method returns
            // without copying.
            List<string> names = new List<string>();
            if (ConverterProfile.GetProfiles() != null && ConverterProfile.GetProfiles().Length > 0)
            {
                foreach (ConverterProfile item in ConverterProfile.GetProfiles())
                {
                    names.Add(item.Name);
                }
            }

            ConverterProfile selectedProfile = GetSelectedProfile();
            if (selectedProfile == null) { return; }
            string origName = selectedProfile.Name;
            string name = "Copy of " + origName;
            if (!CheckName(name, names.ToArray()))
            {
                // Suffixes count from 1: copying "Default" when "Copy of Default" exists gives
                // "Copy of Default(1)".
                for (int i = 1; ; i++)
                {
                    name = "Copy of " + origName + "(" + i.ToString() + ")";
                    if (CheckName(name, names.ToArray())) { break; }

                }
            }
            

            try
            {
                // CopyProfile writes the new file from the original; the copy is then read back
                // and appended to the grid.
                profile.CopyProfile(origName, name);
                ConverterProfile newProfile = new ConverterProfile();
                newProfile.FromFile(name);
                bindingSource.Add(newProfile);
                bindingSource.ResetItem(bindingSource.IndexOf(newProfile));
            }
            catch (Exception ex)
            {
                Utils.DisplayError(Resources.strCanNotCopyProfile + " " + origName + " - ", ex);
            }
        }

        /// <summary>
        /// Reloads all profiles from disk and keeps the selection by row position, not by profile:
        /// if row 4 was selected and only 3 rows remain, nothing is selected.
        /// </summary>
        private void RefreshItems() { 
            BindingSource bindingSource = gridProfiles.DataSource as BindingSource;
            int rowIndex = 0;
            if (gridProfiles.SelectedRows.Count > 0) { rowIndex = gridProfiles.SelectedRows[0].Index; }
            // Binding is suspended while the list is cleared and refilled so the grid does not
            // redraw halfway through.
            bindingSource.SuspendBinding();
            profilesList.Clear();
            profilesList.AddRange(ConverterProfile.GetProfiles());
            bindingSource.ResumeBinding();
            // Passing false tells the binding source only the items changed, not their property
            // layout, so the grid's columns are kept.
            bindingSource.ResetBindings(false);
            gridProfiles.ClearSelection();
            if (rowIndex < gridProfiles.Rows.Count) {
                gridProfiles.Rows[rowIndex].Selected = true;
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshItems();
        }

        /// <summary>
        /// A single click on checkbox content goes through the same guarded default logic.
        /// </summary>
        private void gridProfiles_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            SingleCheck(e);
        }

    }
}
