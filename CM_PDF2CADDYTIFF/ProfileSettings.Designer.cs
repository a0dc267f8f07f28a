namespace CM_PDF2CADDYTIFF
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ProfileSettings : BasicDialogFrm
    {
        private System.ComponentModel.IContainer components;
        private TextBox textProfileName;
        private Label lblProfileName;
        private TabControl tabControlProfileSettings;
        private TabPage tabPageConversion;
        private GroupBox gpbConversionPDF2Image;
        private ComboBox cmbDpiConversion;
        private Label lblResolution;
        private TabPage tabPageArchiveSettings;
        private GroupBox groupBoxOutputSettings;
        private Button btnBrowseArchiveFolder;
        private TextBox txtBoxArchiveFolder;
        private RadioButton radioButtonDeleteInput;
        private RadioButton radioButtonArchiveInput;

        private ComboBox cmbFormatPage;
        private Label lblFormatPage;
        private TabPage tabPageOutputSettings;
        private CheckBox chkMakeSubfolderForeachFile;
        private RadioButton rdbBetterQuality;
        private RadioButton rdbSmallerFiles;
        private Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfileSettings));
            this.textProfileName = new System.Windows.Forms.TextBox();
            this.lblProfileName = new System.Windows.Forms.Label();
            this.tabControlProfileSettings = new System.Windows.Forms.TabControl();
            this.tabPageConversion = new System.Windows.Forms.TabPage();
            this.gpbConversionPDF2Image = new System.Windows.Forms.GroupBox();
            this.cmbFormatPage = new System.Windows.Forms.ComboBox();
            this.lblFormatPage = new System.Windows.Forms.Label();
            this.cmbDpiConversion = new System.Windows.Forms.ComboBox();
            this.lblResolution = new System.Windows.Forms.Label();
            this.tabPageArchiveSettings = new System.Windows.Forms.TabPage();
            this.groupBoxOutputSettings = new System.Windows.Forms.GroupBox();
            this.btnBrowseArchiveFolder = new System.Windows.Forms.Button();
            this.txtBoxArchiveFolder = new System.Windows.Forms.TextBox();
            this.radioButtonDeleteInput = new System.Windows.Forms.RadioButton();
            this.radioButtonArchiveInput = new System.Windows.Forms.RadioButton();
            this.tabPageOutputSettings = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.rdbBetterQuality = new System.Windows.Forms.RadioButton();
            this.rdbSmallerFiles = new System.Windows.Forms.RadioButton();
            this.chkMakeSubfolderForeachFile = new System.Windows.Forms.CheckBox();
            this.tabControlProfileSettings.SuspendLayout();
            this.tabPageConversion.SuspendLayout();
            this.gpbConversionPDF2Image.SuspendLayout();
            this.tabPageArchiveSettings.SuspendLayout();
            this.groupBoxOutputSettings.SuspendLayout();
            this.tabPageOutputSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // textProfileName
            // 
            resources.ApplyResources(this.textProfileName, "textProfileName");
            this.textProfileName.Name = "textProfileName";
            // 
            // lblProfileName
            // 
            resources.ApplyResources(this.lblProfileName, "lblProfileName");
            this.lblProfileName.Name = "lblProfileName";
            // 
            // tabControlProfileSettings
            // 
            resources.ApplyResources(this.tabControlProfileSettings, "tabControlProfileSettings");
            this.tabControlProfileSettings.Controls.Add(this.tabPageConversion);
            this.tabControlProfileSettings.Controls.Add(this.tabPageArchiveSettings);
            this.tabControlProfileSettings.Controls.Add(this.tabPageOutputSettings);
            this.tabControlProfileSettings.Name = "tabControlProfileSettings";
            this.tabControlProfileSettings.SelectedIndex = 0;
            // 
            // tabPageConversion
            // 
            resources.ApplyResources(this.tabPageConversion, "tabPageConversion");
            this.tabPageConversion.Controls.Add(this.gpbConversionPDF2Image);
            this.tabPageConversion.Name = "tabPageConversion";
            this.tabPageConversion.UseVisualStyleBackColor = true;
            // 
            // gpbConversionPDF2Image
            // 
            resources.ApplyResources(this.gpbConversionPDF2Image, "gpbConversionPDF2Image");
            this.gpbConversionPDF2Image.Controls.Add(this.cmbFormatPage);
            this.gpbConversionPDF2Image.Controls.Add(this.lblFormatPage);
            this.gpbConversionPDF2Image.Controls.Add(this.cmbDpiConversion);
            this.gpbConversionPDF2Image.Controls.Add(this.lblResolution);
            this.gpbConversionPDF2Image.Name = "gpbConversionPDF2Image";
            this.gpbConversionPDF2Image.TabStop = false;
            // 
            // cmbFormatPage
            // 
            resources.ApplyResources(this.cmbFormatPage, "cmbFormatPage");
            this.cmbFormatPage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFormatPage.FormattingEnabled = true;
            this.cmbFormatPage.Items.AddRange(new object[] {
            resources.GetString("cmbFormatPage.Items"),
            resources.GetString("cmbFormatPage.Items1")});
            this.cmbFormatPage.Name = "cmbFormatPage";
            // 
            // lblFormatPage
            // 
            resources.ApplyResources(this.lblFormatPage, "lblFormatPage");
            this.lblFormatPage.Name = "lblFormatPage";
            // 
            // cmbDpiConversion
            // 
            resources.ApplyResources(this.cmbDpiConversion, "cmbDpiConversion");
            this.cmbDpiConversion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDpiConversion.FormattingEnabled = true;
            this.cmbDpiConversion.Items.AddRange(new object[] {
            resources.GetString("cmbDpiConversion.Items"),
            resources.GetString("cmbDpiConversion.Items1")});
            this.cmbDpiConversion.Name = "cmbDpiConversion";
            // 
            // lblResolution
            // 
            resources.ApplyResources(this.lblResolution, "lblResolution");
            this.lblResolution.Name = "lblResolution";
            // 
            // tabPageArchiveSettings
            // 
            resources.ApplyResources(this.tabPageArchiveSettings, "tabPageArchiveSettings");
            this.tabPageArchiveSettings.Controls.Add(this.groupBoxOutputSettings);
            this.tabPageArchiveSettings.Name = "tabPageArchiveSettings";
            this.tabPageArchiveSettings.UseVisualStyleBackColor = true;
            // 
            // groupBoxOutputSettings
            // 
            resources.ApplyResources(this.groupBoxOutputSettings, "groupBoxOutputSettings");
            this.groupBoxOutputSettings.Controls.Add(this.btnBrowseArchiveFolder);
            this.groupBoxOutputSettings.Controls.Add(this.txtBoxArchiveFolder);
            this.groupBoxOutputSettings.Controls.Add(this.radioButtonDeleteInput);
            this.groupBoxOutputSettings.Controls.Add(this.radioButtonArchiveInput);
            this.groupBoxOutputSettings.Name = "groupBoxOutputSettings";
            this.groupBoxOutputSettings.TabStop = false;
            // 
            // btnBrowseArchiveFolder
            // 
            resources.ApplyResources(this.btnBrowseArchiveFolder, "btnBrowseArchiveFolder");
            this.btnBrowseArchiveFolder.Name = "btnBrowseArchiveFolder";
            this.btnBrowseArchiveFolder.UseVisualStyleBackColor = true;
            this.btnBrowseArchiveFolder.Click += new System.EventHandler(this.buttonBrowseArchiveFolder_Click);
            // 
            // txtBoxArchiveFolder
            // 
            resources.ApplyResources(this.txtBoxArchiveFolder, "txtBoxArchiveFolder");
            this.txtBoxArchiveFolder.Name = "txtBoxArchiveFolder";
            // 
            // radioButtonDeleteInput
            // 
            resources.ApplyResources(this.radioButtonDeleteInput, "radioButtonDeleteInput");
            this.radioButtonDeleteInput.Name = "radioButtonDeleteInput";
            this.radioButtonDeleteInput.TabStop = true;
            this.radioButtonDeleteInput.UseVisualStyleBackColor = true;
            // 
            // radioButtonArchiveInput
            // 
            resources.ApplyResources(this.radioButtonArchiveInput, "radioButtonArchiveInput");
            this.radioButtonArchiveInput.Name = "radioButtonArchiveInput";
            this.radioButtonArchiveInput.TabStop = true;
            this.radioButtonArchiveInput.UseVisualStyleBackColor = true;
            this.radioButtonArchiveInput.CheckedChanged += new System.EventHandler(this.radioButtonArchiveInput_CheckedChanged);
            // 
            // tabPageOutputSettings
            // 
            resources.ApplyResources(this.tabPageOutputSettings, "tabPageOutputSettings");
            this.tabPageOutputSettings.Controls.Add(this.label1);
            this.tabPageOutputSettings.Controls.Add(this.rdbBetterQuality);
            this.tabPageOutputSettings.Controls.Add(this.rdbSmallerFiles);
            this.tabPageOutputSettings.Controls.Add(this.chkMakeSubfolderForeachFile);
            this.tabPageOutputSettings.Name = "tabPageOutputSettings";
            this.tabPageOutputSettings.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rdbBetterQuality
            // 
            resources.ApplyResources(this.rdbBetterQuality, "rdbBetterQuality");
            this.rdbBetterQuality.Name = "rdbBetterQuality";
            this.rdbBetterQuality.TabStop = true;
            this.rdbBetterQuality.UseVisualStyleBackColor = true;
            // 
            // rdbSmallerFiles
            // 
            resources.ApplyResources(this.rdbSmallerFiles, "rdbSmallerFiles");
            this.rdbSmallerFiles.Name = "rdbSmallerFiles";
            this.rdbSmallerFiles.TabStop = true;
            this.rdbSmallerFiles.UseVisualStyleBackColor = true;
            // 
            // chkMakeSubfolderForeachFile
            // 
            resources.ApplyResources(this.chkMakeSubfolderForeachFile, "chkMakeSubfolderForeachFile");
            this.chkMakeSubfolderForeachFile.Name = "chkMakeSubfolderForeachFile";
            this.chkMakeSubfolderForeachFile.UseVisualStyleBackColor = true;
            // 
            // ProfileSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControlProfileSettings);
            this.Controls.Add(this.textProfileName);
            this.Controls.Add(this.lblProfileName);
            this.Name = "ProfileSettings";
            this.Controls.SetChildIndex(this.lblProfileName, 0);
            this.Controls.SetChildIndex(this.textProfileName, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.tabControlProfileSettings, 0);
            this.tabControlProfileSettings.ResumeLayout(false);
            this.tabPageConversion.ResumeLayout(false);
            this.gpbConversionPDF2Image.ResumeLayout(false);
            this.gpbConversionPDF2Image.PerformLayout();
            this.tabPageArchiveSettings.ResumeLayout(false);
            this.groupBoxOutputSettings.ResumeLayout(false);
            this.groupBoxOutputSettings.PerformLayout();
            this.tabPageOutputSettings.ResumeLayout(false);
            this.tabPageOutputSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
