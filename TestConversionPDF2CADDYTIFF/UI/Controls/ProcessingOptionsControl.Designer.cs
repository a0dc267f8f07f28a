namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    partial class ProcessingOptionsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessingOptionsControl));
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lblMonitoringMode = new System.Windows.Forms.Label();
            this.cmbMonitoringMode = new System.Windows.Forms.ComboBox();
            this.updMaxFilesToRead = new System.Windows.Forms.NumericUpDown();
            this.labelMaxFilesToRead = new System.Windows.Forms.Label();
            this.cmbFolderMonitoring = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupParallelProcessing = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.updFolders = new System.Windows.Forms.NumericUpDown();
            this.chkParallelProcessing = new System.Windows.Forms.CheckBox();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updMaxFilesToRead)).BeginInit();
            this.groupParallelProcessing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updFolders)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.lblMonitoringMode);
            this.groupBox4.Controls.Add(this.cmbMonitoringMode);
            this.groupBox4.Controls.Add(this.updMaxFilesToRead);
            this.groupBox4.Controls.Add(this.labelMaxFilesToRead);
            this.groupBox4.Controls.Add(this.cmbFolderMonitoring);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // lblMonitoringMode
            // 
            resources.ApplyResources(this.lblMonitoringMode, "lblMonitoringMode");
            this.lblMonitoringMode.Name = "lblMonitoringMode";
            // 
            // cmbMonitoringMode
            // 
            resources.ApplyResources(this.cmbMonitoringMode, "cmbMonitoringMode");
            this.cmbMonitoringMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMonitoringMode.FormattingEnabled = true;
            this.cmbMonitoringMode.Items.AddRange(new object[] {
            resources.GetString("cmbMonitoringMode.Items"),
            resources.GetString("cmbMonitoringMode.Items1")});
            this.cmbMonitoringMode.Name = "cmbMonitoringMode";
            // 
            // updMaxFilesToRead
            // 
            resources.ApplyResources(this.updMaxFilesToRead, "updMaxFilesToRead");
            this.updMaxFilesToRead.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.updMaxFilesToRead.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updMaxFilesToRead.Name = "updMaxFilesToRead";
            this.updMaxFilesToRead.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelMaxFilesToRead
            // 
            resources.ApplyResources(this.labelMaxFilesToRead, "labelMaxFilesToRead");
            this.labelMaxFilesToRead.Name = "labelMaxFilesToRead";
            // 
            // cmbFolderMonitoring
            // 
            resources.ApplyResources(this.cmbFolderMonitoring, "cmbFolderMonitoring");
            this.cmbFolderMonitoring.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFolderMonitoring.FormattingEnabled = true;
            this.cmbFolderMonitoring.Items.AddRange(new object[] {
            resources.GetString("cmbFolderMonitoring.Items")});
            this.cmbFolderMonitoring.Name = "cmbFolderMonitoring";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupParallelProcessing
            // 
            resources.ApplyResources(this.groupParallelProcessing, "groupParallelProcessing");
            this.groupParallelProcessing.Controls.Add(this.checkBox1);
            this.groupParallelProcessing.Controls.Add(this.label1);
            this.groupParallelProcessing.Controls.Add(this.updFolders);
            this.groupParallelProcessing.Name = "groupParallelProcessing";
            this.groupParallelProcessing.TabStop = false;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.chkParallelProcessing.CheckedChanged += new System.EventHandler(this.chkParallelProcessing_CheckedChanged);
            // 
            // updFolders
            // 
            resources.ApplyResources(this.updFolders, "updFolders");
            this.updFolders.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.updFolders.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updFolders.Name = "updFolders";
            this.updFolders.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // chkParallelProcessing
            // 
            resources.ApplyResources(this.chkParallelProcessing, "chkParallelProcessing");
            this.chkParallelProcessing.Checked = true;
            this.chkParallelProcessing.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkParallelProcessing.Name = "chkParallelProcessing";
            this.chkParallelProcessing.UseVisualStyleBackColor = true;
            // 
            // ProcessingOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupParallelProcessing);
            this.Controls.Add(this.chkParallelProcessing);
            this.Name = "ProcessingOptionsControl";
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updMaxFilesToRead)).EndInit();
            this.groupParallelProcessing.ResumeLayout(false);
            this.groupParallelProcessing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.updFolders)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.NumericUpDown updMaxFilesToRead;
        private System.Windows.Forms.Label labelMaxFilesToRead;
        private System.Windows.Forms.ComboBox cmbFolderMonitoring;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupParallelProcessing;
        private System.Windows.Forms.NumericUpDown updFolders;
        private System.Windows.Forms.CheckBox chkParallelProcessing;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label lblMonitoringMode;
        private System.Windows.Forms.ComboBox cmbMonitoringMode;
    }
}
