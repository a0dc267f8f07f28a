using System;
using System.Windows.Forms;

using CM_PDF2CADDYTIFF;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    /// <summary>
    /// Control displaying the service's live statistics: files waiting, processed, errors and the
    /// current file.
    /// </summary>
    public class StatusControl : UserControl
    {
        public StatusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the app and the tray icon that MainForm shares with this control.
        /// </summary>
        public void Init(CM_PDF2CADDYTIFFApp app, NotifyIcon notifyIcon)
        {
            this.app = app;
            this.notifyIcon = notifyIcon;
        }

        /// <summary>
        /// Shows the four figures that CM_PDF2CADDYTIFFApp.GetStatisticsRemote returns.
        /// </summary>
        public void UpdateStats(int totalFiles, int processedFiles, int errors, string currentFile)
        {
            // MainForm calls this from its idle handler, so it runs on the UI thread each time the
            // message queue empties.
            lblTotalValue.Text = totalFiles.ToString();
            lblProcessedValue.Text = processedFiles.ToString();
            lblErrorsValue.Text = errors.ToString();
            // MainForm passes an empty string whenever the service is not started, which clears
            // the name of the last file.
            lblCurrentFileValue.Text = currentFile;
        }

        #region Attributes
        private CM_PDF2CADDYTIFFApp app;

        /// <summary>
        /// MainForm owns this NotifyIcon and disposes it when it closes. This control only keeps a
        /// reference to it.
        /// </summary>
        private NotifyIcon notifyIcon;
        #endregion

        #region Component Designer generated code

        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Label lblTotalValue;
        private System.Windows.Forms.Label lblProcessed;
        private System.Windows.Forms.Label lblProcessedValue;
        private System.Windows.Forms.Label lblErrors;
        private System.Windows.Forms.Label lblErrorsValue;
        private System.Windows.Forms.Label lblCurrentFile;
        private System.Windows.Forms.Label lblCurrentFileValue;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusControl));
            this.lblTotal = new System.Windows.Forms.Label();
            this.lblTotalValue = new System.Windows.Forms.Label();
            this.lblProcessed = new System.Windows.Forms.Label();
            this.lblProcessedValue = new System.Windows.Forms.Label();
            this.lblErrors = new System.Windows.Forms.Label();
            this.lblErrorsValue = new System.Windows.Forms.Label();
            this.lblCurrentFile = new System.Windows.Forms.Label();
            this.lblCurrentFileValue = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTotal
            // 
            resources.ApplyResources(this.lblTotal, "lblTotal");
            this.lblTotal.Name = "lblTotal";
            // 
            // lblTotalValue
            // 
            resources.ApplyResources(this.lblTotalValue, "lblTotalValue");
            this.lblTotalValue.Name = "lblTotalValue";
            // 
            // lblProcessed
            // 
            resources.ApplyResources(this.lblProcessed, "lblProcessed");
            this.lblProcessed.Name = "lblProcessed";
            // 
            // lblProcessedValue
            // 
            resources.ApplyResources(this.lblProcessedValue, "lblProcessedValue");
            this.lblProcessedValue.Name = "lblProcessedValue";
            // 
            // lblErrors
            // 
            resources.ApplyResources(this.lblErrors, "lblErrors");
            this.lblErrors.Name = "lblErrors";
            // 
            // lblErrorsValue
            // 
            resources.ApplyResources(this.lblErrorsValue, "lblErrorsValue");
            this.lblErrorsValue.Name = "lblErrorsValue";
            // 
            // lblCurrentFile
            // 
            resources.ApplyResources(this.lblCurrentFile, "lblCurrentFile");
            this.lblCurrentFile.Name = "lblCurrentFile";
            // 
            // lblCurrentFileValue
            // 
            resources.ApplyResources(this.lblCurrentFileValue, "lblCurrentFileValue");
            this.lblCurrentFileValue.Name = "lblCurrentFileValue";
            // 
            // StatusControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.lblTotalValue);
            this.Controls.Add(this.lblProcessed);
            this.Controls.Add(this.lblProcessedValue);
            this.Controls.Add(this.lblErrors);
            this.Controls.Add(this.lblErrorsValue);
            this.Controls.Add(this.lblCurrentFile);
            this.Controls.Add(this.lblCurrentFileValue);
            this.Name = "StatusControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
