/*
 * Shows the app's log and its settings. Init loads the file path, size limit and enable box from
 * the app. Refresh and Clear reload the text box from app.Log.ReadAllLines, and Open passes the
 * log file path to Process.Start. Changing the size control writes the limit to both app.Log and
 * app.Config. Init must run before any button is clicked, because the handlers read app.
 */
using System;
using System.Windows.Forms;
using CM_PDF2CADDYTIFF;
using NETCommon.UI.Utils;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    public partial class LogControl : UserControl
    {
        CM_PDF2CADDYTIFFApp app;

        public LogControl()
        {
            InitializeComponent();

            btnRefresh.Click += (sender, e) => 
                                    {
                RefreshFileLog();
                                    };
            btnClear.Click += (sender, e) => 
            { 
                // The log is cleared first, then reread, so the box shows the emptied log.
                app.Log.Clear();
                RefreshFileLog();
                               };

            btnOpen.Click += (sender, e) => 
                                 {
                                     try
                                     {
                                         using (System.Diagnostics.Process.Start(app.Log.LogFilePath))
                                         {
                                         }
                                     }
                                     catch
                                     {
                                     }
                                 };
        }

        public bool EnableLog
        {
            get
            {
                // Returns the checked state of chkDisabled, which Init loads from
                // Config.EnableLog.
                return chkDisabled.Checked;
            }
        }
        public int MaxLogSizeKB
        {
            get
            {
                // The designer limits the value to 1 through 52428800, so it fits an int.
                return int.Parse(updMaxLogSize.Value.ToString());
            }
        }



        public void Init(CM_PDF2CADDYTIFFApp app)
        {
            this.app = app;
            txtFileLog.Text = app.LogFilePath;

            // Because app is already set, a changed value fires updMaxLogSize_ValueChanged, which
            // copies the config limit into app.Log. A config value outside 1 through 52428800
            // throws ArgumentOutOfRangeException.
            updMaxLogSize.Value = app.Config.MaxLogSizeKB;
            chkDisabled.Checked = app.Config.EnableLog;
         }

        public void RefreshLog()
        {
            RefreshFileLog();
        }

        void RefreshFileLog()
        {
            using (new WaitCursor(this))
            {
                txtLog.Lines = app.Log.ReadAllLines();
            }
        }

      

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Exceptions raised while painting are swallowed here and in OnPaintBackground, so
                // only that paint is skipped.
                base.OnPaint(e);
            }
            catch
            { 
            }
        }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                base.OnPaintBackground(e);
            }
            catch 
            {
            }
        }

        private void updMaxLogSize_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Guards against changes made before Init assigns app.
                if (app == null)
                    return;
                app.Log.MaxLogSizeKB = app.Config.MaxLogSizeKB = (int)updMaxLogSize.Value;
            }
            catch { }
        }


    }
}
