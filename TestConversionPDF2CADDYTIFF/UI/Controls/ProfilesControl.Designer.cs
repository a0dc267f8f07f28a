namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    partial class ProfilesControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfilesControl));
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnNewProfile = new System.Windows.Forms.Button();
            this.btnCopyProfile = new System.Windows.Forms.Button();
            this.btnDeleteProfile = new System.Windows.Forms.Button();
            this.btnEditProfile = new System.Windows.Forms.Button();
            this.gridProfiles = new System.Windows.Forms.DataGridView();
            this.DefaultProfileColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridProfiles)).BeginInit();
            this.SuspendLayout();
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnNewProfile
            // 
            resources.ApplyResources(this.btnNewProfile, "btnNewProfile");
            this.btnNewProfile.Name = "btnNewProfile";
            this.btnNewProfile.UseVisualStyleBackColor = true;
            this.btnNewProfile.Click += new System.EventHandler(this.buttonNewProfile_Click);
            // 
            // btnCopyProfile
            // 
            resources.ApplyResources(this.btnCopyProfile, "btnCopyProfile");
            this.btnCopyProfile.Name = "btnCopyProfile";
            this.btnCopyProfile.UseVisualStyleBackColor = true;
            this.btnCopyProfile.Click += new System.EventHandler(this.btnCopyProfile_Click);
            // 
            // btnDeleteProfile
            // 
            resources.ApplyResources(this.btnDeleteProfile, "btnDeleteProfile");
            this.btnDeleteProfile.Name = "btnDeleteProfile";
            this.btnDeleteProfile.UseVisualStyleBackColor = true;
            this.btnDeleteProfile.Click += new System.EventHandler(this.buttonDeleteProfile_Click);
            // 
            // btnEditProfile
            // 
            resources.ApplyResources(this.btnEditProfile, "btnEditProfile");
            this.btnEditProfile.Name = "btnEditProfile";
            this.btnEditProfile.UseVisualStyleBackColor = true;
            this.btnEditProfile.Click += new System.EventHandler(this.buttonEditProfile_Click);
            // 
            // gridProfiles
            // 
            resources.ApplyResources(this.gridProfiles, "gridProfiles");
            this.gridProfiles.AllowDrop = true;
            this.gridProfiles.AllowUserToAddRows = false;
            this.gridProfiles.AllowUserToDeleteRows = false;
            this.gridProfiles.AllowUserToResizeRows = false;
            this.gridProfiles.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.gridProfiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridProfiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridProfiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DefaultProfileColumn,
            this.NameColumn});
            this.gridProfiles.MultiSelect = false;
            this.gridProfiles.Name = "gridProfiles";
            this.gridProfiles.RowHeadersVisible = false;
            this.gridProfiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridProfiles.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridProfiles_CellContentClick);
            this.gridProfiles.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridProfiles_CellDoubleClick);
            this.gridProfiles.SelectionChanged += new System.EventHandler(this.gridProfiles_SelectionChanged);
            // 
            // DefaultProfileColumn
            // 
            this.DefaultProfileColumn.DataPropertyName = "isDefault";
            this.DefaultProfileColumn.Frozen = true;
            resources.ApplyResources(this.DefaultProfileColumn, "DefaultProfileColumn");
            this.DefaultProfileColumn.Name = "DefaultProfileColumn";
            this.DefaultProfileColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // NameColumn
            // 
            this.NameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.NameColumn.DataPropertyName = "Name";
            resources.ApplyResources(this.NameColumn, "NameColumn");
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.ReadOnly = true;
            // 
            // ProfilesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnNewProfile);
            this.Controls.Add(this.btnCopyProfile);
            this.Controls.Add(this.btnDeleteProfile);
            this.Controls.Add(this.btnEditProfile);
            this.Controls.Add(this.gridProfiles);
            this.Name = "ProfilesControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridProfiles)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnNewProfile;
        private System.Windows.Forms.Button btnCopyProfile;
        private System.Windows.Forms.Button btnDeleteProfile;
        private System.Windows.Forms.Button btnEditProfile;
        private System.Windows.Forms.DataGridView gridProfiles;
        private System.Windows.Forms.DataGridViewCheckBoxColumn DefaultProfileColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn NameColumn;
    }
}
