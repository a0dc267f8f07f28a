/*
 * Shows the application options: a language list, two tray check boxes and a button that opens
 * service account setup for "CMPDF2TIFF". The constructor wires the language list. Choosing a
 * different culture sets the thread's culture and UI culture and then raises LanguageChanged. Init
 * must run after construction. It loads the check boxes from app.Config and then attaches handlers
 * that write each change back to the config. The tray icon handler also shows or hides MainForm's
 * notify icon.
 */
using System;
using System.Windows.Forms;

using CM_PDF2CADDYTIFF;
using TestConversionPDF2CADDYTIFF.UI.Forms;

using ProcessingFramework.Services;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    /// <summary>
    /// Control displaying the application options.
    /// </summary>
    public class AppOptionsControl : UserControl
    {
        public AppOptionsControl()
        {
            InitializeComponent();
            cmbLang.Init();
            this.cmbLang.SelectedIndexChanged += new System.EventHandler((sender, e) =>
            {
                var newLang = (System.Globalization.CultureInfo)cmbLang.SelectedItem;
                // The event is raised only when the selected culture differs from what GetCurrent
                // returns.
                if (cmbLang.GetCurrent() != newLang)
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = newLang;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = newLang;
                    // With no subscriber nothing is raised. MainForm subscribes in InitUI and
                    // closes itself in response.
                    if (LanguageChanged != null)
                        LanguageChanged(this, new EventArgs());
                }
            });
        }

        public void Init(CM_PDF2CADDYTIFFApp app, MainForm mainForm)
        {
            this.mainForm = mainForm;

            this.app = app;

            // Checked is set before the handler is attached, so loading the saved value does not
            // write it straight back into the config.
            chkTrayIcon.Checked = this.app.Config.TrayIcon;
            chkTrayIcon.CheckedChanged += new EventHandler((sender, e) =>
            {
                this.app.Config.TrayIcon = chkTrayIcon.Checked;
                // Hiding when minimized only matters with a tray icon. MainForm.OnSizeChanged
                // hides the window only when both settings are true.
                this.chkHideWhenMinimized.Enabled = chkTrayIcon.Checked;
                mainForm.TrayIcon = chkTrayIcon.Checked;
            });

            chkHideWhenMinimized.Checked = this.app.Config.HideWhenMinimize;
            chkHideWhenMinimized.CheckedChanged += new EventHandler((sender, e) =>
            {
                this.app.Config.HideWhenMinimize = chkHideWhenMinimized.Checked;                
            });
            // The starting enabled state follows the tray check box, matching what its handler
            // does later.
            chkHideWhenMinimized.Enabled = chkTrayIcon.Checked;
        }

        #region Properties

        private void btnServiceConfig_Click(object sender, EventArgs e)
        {
            // This is the same service name that MainForm gives ServiceStatusMon.SvcName.
            SCM.ConfigureServiceAccount("CMPDF2TIFF");
        }

        public event EventHandler LanguageChanged;

        #endregion

        #region Attributes
        /// <summary>
        /// Set by Init and null until then. The check box handlers read it.
        /// </summary>
        private CM_PDF2CADDYTIFFApp app;

        private MainForm mainForm;
        #endregion

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnServiceConfig;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox chkHideWhenMinimized;
        private System.Windows.Forms.CheckBox chkTrayIcon;
        private NETCommon.UI.Controls.LanguageComboBox cmbLang;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppOptionsControl));
            this.btnServiceConfig = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.chkHideWhenMinimized = new System.Windows.Forms.CheckBox();
            this.chkTrayIcon = new System.Windows.Forms.CheckBox();
            this.cmbLang = new NETCommon.UI.Controls.LanguageComboBox();
            this.SuspendLayout();
            // 
            // btnServiceConfig
            // 
            resources.ApplyResources(this.btnServiceConfig, "btnServiceConfig");
            this.btnServiceConfig.Name = "btnServiceConfig";
            this.btnServiceConfig.UseVisualStyleBackColor = true;
            this.btnServiceConfig.Click += new System.EventHandler(this.btnServiceConfig_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // chkHideWhenMinimized
            // 
            resources.ApplyResources(this.chkHideWhenMinimized, "chkHideWhenMinimized");
            this.chkHideWhenMinimized.Name = "chkHideWhenMinimized";
            this.chkHideWhenMinimized.UseVisualStyleBackColor = true;
            // 
            // chkTrayIcon
            // 
            resources.ApplyResources(this.chkTrayIcon, "chkTrayIcon");
            this.chkTrayIcon.Name = "chkTrayIcon";
            this.chkTrayIcon.UseVisualStyleBackColor = true;
            // 
            // cmbLang
            // 
            resources.ApplyResources(this.cmbLang, "cmbLang");
            this.cmbLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLang.FormattingEnabled = true;
            this.cmbLang.Name = "cmbLang";
            // 
            // AppOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbLang);
            this.Controls.Add(this.btnServiceConfig);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkHideWhenMinimized);
            this.Controls.Add(this.chkTrayIcon);
            this.Name = "AppOptionsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
