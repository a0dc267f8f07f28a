/*
 * Binds the monitoring and parallel-processing options to the app. The constructor selects the
 * first combo items and sets the enabled states. Init loads the current values and subscribes
 * handlers that copy each control's value into app or app.Config. Each call to Init adds another
 * set of handlers, so it should run once.
 */
using System;
using System.Windows.Forms;
using CM_PDF2CADDYTIFF;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    public partial class ProcessingOptionsControl : UserControl
    {
        CM_PDF2CADDYTIFFApp app;

        public ProcessingOptionsControl()		
        {
            InitializeComponent();

            labelMaxFilesToRead.Enabled = updMaxFilesToRead.Enabled = false;

            cmbFolderMonitoring.SelectedIndex = 0;
            cmbMonitoringMode.SelectedIndex = 0;

            // Both combos were just set to index 0, so this call re-enables the max-files controls
            // disabled above.
            EnableFileMonitoring();

            chkParallelProcessing_CheckedChanged(null, null);
        }

        void EnableFileMonitoring()
        {
            cmbFolderMonitoring.Enabled = true;
            labelMaxFilesToRead.Enabled = updMaxFilesToRead.Enabled = cmbFolderMonitoring.SelectedIndex == 0 ;
         }


        public void Init(CM_PDF2CADDYTIFFApp app)
        {
            this.app = app;
            
            // These handlers are attached before the values are loaded, so loading a nonzero index
            // fires them, and they write the same value back to app.
            cmbFolderMonitoring.SelectedIndexChanged += (sender , e) => 
            {
                app.FolderMonitoring = cmbFolderMonitoring.SelectedIndex;
                labelMaxFilesToRead.Enabled = updMaxFilesToRead.Enabled = (app.FolderMonitoring == 1);
                // This call runs last, so its index-0 rule decides the state. For FolderMonitoring
                // 1, the statement above enables the max-files controls, and this call disables
                // them again.
                EnableFileMonitoring();
            };

            cmbMonitoringMode.SelectedIndexChanged += (sender , e) => 
            {
                app.MonitoringMode = cmbMonitoringMode.SelectedIndex;
            };

            cmbFolderMonitoring.SelectedIndex = app.FolderMonitoring;
            cmbMonitoringMode.SelectedIndex = app.MonitoringMode;
        
            // The value is set before its handler is attached, so loading writes nothing back; a
            // value outside 1 through 5000 throws ArgumentOutOfRangeException.
            updMaxFilesToRead.Value = app.MaxFilesToRead;

            updMaxFilesToRead.ValueChanged += (sender,e) => 
                                                {
                app.MaxFilesToRead = (int)updMaxFilesToRead.Value;
                                                };

            chkParallelProcessing.Checked = app.Config.ParallelProcessing;
            // The range is 1 through 10; an out-of-range value throws as well.
            updFolders.Value = app.Config.NrFolderThreads;

            // Called directly because the handler wired in the designer fires only when Checked
            // actually changes.
            chkParallelProcessing_CheckedChanged(null,null);

            chkParallelProcessing.CheckedChanged += (sender, e) =>
            {
                app.Config.ParallelProcessing = chkParallelProcessing.Checked;
            };

            updFolders.ValueChanged += (sender, e) =>
            {
                app.Config.NrFolderThreads = (int)updFolders.Value;
            };


            EnableFileMonitoring();
        }

        /// <summary>
        /// Wired in the designer to chkParallelProcessing. It enables the group from that box,
        /// then leaves checkBox1 (folder threads) checked.
        /// </summary>
        private void chkParallelProcessing_CheckedChanged(object sender, EventArgs e)
        {
            groupParallelProcessing.Enabled = chkParallelProcessing.Checked;
 
            checkBox1.Checked = true;
        }
    }
}
