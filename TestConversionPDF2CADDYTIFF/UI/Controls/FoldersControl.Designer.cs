namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    partial class FoldersControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FoldersControl));
            this.btnOpenOutput = new System.Windows.Forms.Button();
            this.grpFolders = new System.Windows.Forms.GroupBox();
            this.btnOpenInput = new System.Windows.Forms.Button();
            this.txtInputFolder = new System.Windows.Forms.TextBox();
            this.lblInputFolder = new System.Windows.Forms.Label();
            this.btnBrowseInput = new System.Windows.Forms.Button();
            this.lblOutputFolder = new System.Windows.Forms.Label();
            this.txtOutputFolder = new System.Windows.Forms.TextBox();
            this.btnBrowseOutput = new System.Windows.Forms.Button();
            this.grpFolders.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOpenOutput
            // 
            resources.ApplyResources(this.btnOpenOutput, "btnOpenOutput");
            this.btnOpenOutput.Name = "btnOpenOutput";
            this.btnOpenOutput.UseVisualStyleBackColor = true;
            this.btnOpenOutput.Click += new System.EventHandler(this.btnOpenOutput_Click);
            // 
            // grpFolders
            // 
            resources.ApplyResources(this.grpFolders, "grpFolders");
            this.grpFolders.Controls.Add(this.btnOpenOutput);
            this.grpFolders.Controls.Add(this.btnOpenInput);
            this.grpFolders.Controls.Add(this.txtInputFolder);
            this.grpFolders.Controls.Add(this.lblInputFolder);
            this.grpFolders.Controls.Add(this.btnBrowseInput);
            this.grpFolders.Controls.Add(this.lblOutputFolder);
            this.grpFolders.Controls.Add(this.txtOutputFolder);
            this.grpFolders.Controls.Add(this.btnBrowseOutput);
            this.grpFolders.Name = "grpFolders";
            this.grpFolders.TabStop = false;
            // 
            // btnOpenInput
            // 
            resources.ApplyResources(this.btnOpenInput, "btnOpenInput");
            this.btnOpenInput.Name = "btnOpenInput";
            this.btnOpenInput.UseVisualStyleBackColor = true;
            this.btnOpenInput.Click += new System.EventHandler(this.btnOpenInput_Click);
            // 
            // txtInputFolder
            // 
            resources.ApplyResources(this.txtInputFolder, "txtInputFolder");
            this.txtInputFolder.Name = "txtInputFolder";
            // 
            // lblInputFolder
            // 
            resources.ApplyResources(this.lblInputFolder, "lblInputFolder");
            this.lblInputFolder.Name = "lblInputFolder";
            // 
            // btnBrowseInput
            // 
            resources.ApplyResources(this.btnBrowseInput, "btnBrowseInput");
            this.btnBrowseInput.Name = "btnBrowseInput";
            this.btnBrowseInput.UseVisualStyleBackColor = true;
            this.btnBrowseInput.Click += new System.EventHandler(this.btnBrowseInput_Click);
            // 
            // lblOutputFolder
            // 
            resources.ApplyResources(this.lblOutputFolder, "lblOutputFolder");
            this.lblOutputFolder.Name = "lblOutputFolder";
            // 
            // txtOutputFolder
            // 
            resources.ApplyResources(this.txtOutputFolder, "txtOutputFolder");
            this.txtOutputFolder.Name = "txtOutputFolder";
            // 
            // btnBrowseOutput
            // 
            resources.ApplyResources(this.btnBrowseOutput, "btnBrowseOutput");
            this.btnBrowseOutput.Name = "btnBrowseOutput";
            this.btnBrowseOutput.UseVisualStyleBackColor = true;
            this.btnBrowseOutput.Click += new System.EventHandler(this.btnBrowseOutput_Click);
            // 
            // FoldersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpFolders);
            this.Name = "FoldersControl";
            this.grpFolders.ResumeLayout(false);
            this.grpFolders.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnOpenOutput;
        private System.Windows.Forms.GroupBox grpFolders;
        private System.Windows.Forms.Button btnOpenInput;
        private System.Windows.Forms.TextBox txtInputFolder;
        private System.Windows.Forms.Label lblInputFolder;
        private System.Windows.Forms.Button btnBrowseInput;
        private System.Windows.Forms.Label lblOutputFolder;
        private System.Windows.Forms.TextBox txtOutputFolder;
        private System.Windows.Forms.Button btnBrowseOutput;
    }
}
