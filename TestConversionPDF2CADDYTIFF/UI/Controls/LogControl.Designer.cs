namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    partial class LogControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogControl));
            this.lblLogFile = new System.Windows.Forms.Label();
            this.txtFileLog = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.updMaxLogSize = new System.Windows.Forms.NumericUpDown();
            this.labelMaxLogSize = new System.Windows.Forms.Label();
            this.chkDisabled = new System.Windows.Forms.CheckBox();
            this.btnOpen = new System.Windows.Forms.Button();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.updMaxLogSize)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLogFile
            // 
            resources.ApplyResources(this.lblLogFile, "lblLogFile");
            this.lblLogFile.Name = "lblLogFile";
            // 
            // txtFileLog
            // 
            resources.ApplyResources(this.txtFileLog, "txtFileLog");
            this.txtFileLog.Name = "txtFileLog";
            this.txtFileLog.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // updMaxLogSize
            // 
            resources.ApplyResources(this.updMaxLogSize, "updMaxLogSize");
            this.updMaxLogSize.Maximum = new decimal(new int[] {
            52428800,
            0,
            0,
            0});
            this.updMaxLogSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updMaxLogSize.Name = "updMaxLogSize";
            this.updMaxLogSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.updMaxLogSize.ValueChanged += new System.EventHandler(this.updMaxLogSize_ValueChanged);
            // 
            // labelMaxLogSize
            // 
            resources.ApplyResources(this.labelMaxLogSize, "labelMaxLogSize");
            this.labelMaxLogSize.Name = "labelMaxLogSize";
            // 
            // chkDisabled
            // 
            resources.ApplyResources(this.chkDisabled, "chkDisabled");
            this.chkDisabled.Name = "chkDisabled";
            this.chkDisabled.UseVisualStyleBackColor = true;
            // 
            // btnOpen
            // 
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpen.Name = "btnOpen";
            // 
            // txtLog
            // 
            resources.ApplyResources(this.txtLog, "txtLog");
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClear.Name = "btnClear";
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRefresh.Name = "btnRefresh";
            // 
            // LogControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblLogFile);
            this.Controls.Add(this.txtFileLog);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.updMaxLogSize);
            this.Controls.Add(this.labelMaxLogSize);
            this.Controls.Add(this.chkDisabled);
            this.Controls.Add(this.btnOpen);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnRefresh);
            this.Name = "LogControl";
            ((System.ComponentModel.ISupportInitialize)(this.updMaxLogSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblLogFile;
        private System.Windows.Forms.TextBox txtFileLog;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown updMaxLogSize;
        private System.Windows.Forms.Label labelMaxLogSize;
        private System.Windows.Forms.CheckBox chkDisabled;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnRefresh;
    }
}
