/*
 * Main window that starts, stops and monitors the "CMPDF2TIFF" service through ServiceStatusMon,
 * and edits app.Config through a set of option pages. The constructor builds the designer
 * controls, wires the toolbar and tray menu commands, and hooks Application.Idle. On each idle
 * pass, button states, the tray icon, the tooltip and the statistics are refreshed. OnLoad shows a
 * splash control first. A one-second timer then builds the pages in InitUI and reveals the UI in
 * PostInitUI. SaveSettings checks the folders and copies page values into app.Config before
 * calling app.SaveConfig. A language change closes the window without the exit prompt, through the
 * static isLanguageChanging flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;

using NETCommon.UI.Forms;
using NETCommon.UI.Quick;
using NETCommon.UI.Utils;
using NETCommon.UI.Controls;

using CM_PDF2CADDYTIFF;
using TestConversionPDF2CADDYTIFF.Properties;
using TestConversionPDF2CADDYTIFF.UI.Controls;
using ProcessingFramework.Services;

using Timer = System.Windows.Forms.Timer;

namespace TestConversionPDF2CADDYTIFF.UI.Forms
{
    /// <summary>
    /// This form displays the information of processing.
    /// </summary>
    public class MainForm : BaseForm
    {        
        /// <summary>
        /// Six animation frames. The trayAnimate tick handler keeps currentIconPos within 0..5 to
        /// index them.
        /// </summary>
        private static Icon[] processingIcons = new Icon[] { Resources.Processing16_1, Resources.Processing16_2, Resources.Processing16_3, Resources.Processing16_4, Resources.Processing16_5, Resources.Processing16_6 };
        /// <summary>
        /// Static, so it is shared by every instance. The LanguageChanged handler sets it to true
        /// and OnClosing then skips the exit question. Nothing in this class resets it.
        /// </summary>
        internal static bool isLanguageChanging = false;
        static string settingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PDF2TIFF";
        SplashControl splashControl = new SplashControl();
        /// <summary>
        /// Its tick handler steps through processingIcons every 150 ms.
        /// </summary>
        Timer trayAnimate = new Timer();

        /// <summary>
        /// Not added to components, so Dispose does not release it. OnClosed hides and disposes it
        /// instead.
        /// </summary>
        NotifyIcon notifyIcon = new NotifyIcon();
        Icon trayWait = Resources.TrayWaiting16;
        Icon trayStop = Resources.PDF2CADDYTIFFICON_stopped;

        IContainer components;
        ToolStrip mainToolStrip;
        ToolStripButton btnStart;
        ToolStripButton btnStop;
        ToolStripButton btnSaveSettings;
        SplitContainer splitContainer;
        NETCommon.UI.Controls.Panel panelStatus;
        NavigationControl navigationControl;
        StatusControl statusControl;
        ContextMenuStrip ctxTray;
        ToolStripMenuItem mnuOpen;
        ToolStripSeparator toolStripSeparator1;
        ToolStripMenuItem mnuStart;
        ToolStripMenuItem mnuStop;
        ToolStripSeparator toolStripSeparator2;
        ToolStripMenuItem mnuExit;

        CM_PDF2CADDYTIFFApp app;

        FoldersControl foldersControl;
        ProfilesControl profilesControl;
        ProcessingOptionsControl processingControl;
        AppOptionsControl appOptionsControl;        
        LogControl logControl;
        CommonAboutControl aboutControl;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {            
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.navigationControl = new NETCommon.UI.Controls.NavigationControl();
            this.panelStatus = new NETCommon.UI.Controls.Panel();
            this.statusControl = new TestConversionPDF2CADDYTIFF.UI.Controls.StatusControl();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.btnStart = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.btnSaveSettings = new System.Windows.Forms.ToolStripButton();
            this.ctxTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuStart = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuStop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.panelStatus.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.ctxTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.navigationControl);
            // 
            // splitContainer.Panel2
            // 
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.panelStatus);
            // 
            // navigationControl
            // 
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Name = "navigationControl";            
            // 
            // panelStatus
            // 
            resources.ApplyResources(this.panelStatus, "panelStatus");
            this.panelStatus.Controls.Add(this.statusControl);
            this.panelStatus.HeaderText = "Header";
            this.panelStatus.Name = "panelStatus";
            // 
            // statusControl
            // 
            resources.ApplyResources(this.statusControl, "statusControl");
            this.statusControl.BackColor = System.Drawing.Color.Transparent;
            this.statusControl.Name = "statusControl";
            // 
            // mainToolStrip
            // 
            resources.ApplyResources(this.mainToolStrip, "mainToolStrip");
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnStart,
            this.btnStop,
            this.btnSaveSettings});
            this.mainToolStrip.Name = "mainToolStrip";
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Image = global::TestConversionPDF2CADDYTIFF.Properties.Resources.media_play_green;            
            this.btnStart.Name = "btnStart";            
            // 
            // btnStop
            // 
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Image = global::TestConversionPDF2CADDYTIFF.Properties.Resources.media_stop_red;
            this.btnStop.Name = "btnStop";
            // 
            // btnSaveSettings
            // 
            resources.ApplyResources(this.btnSaveSettings, "btnSaveSettings");
            this.btnSaveSettings.Image = global::TestConversionPDF2CADDYTIFF.Properties.Resources.save;            
            this.btnSaveSettings.Name = "btnSaveSettings";            
            // 
            // ctxTray
            // 
            resources.ApplyResources(this.ctxTray, "ctxTray");
            this.ctxTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOpen,
            this.toolStripSeparator1,
            this.mnuStart,
            this.mnuStop,
            this.toolStripSeparator2,
            this.mnuExit});
            this.ctxTray.Name = "ctxTray";
            // 
            // mnuOpen
            // 
            resources.ApplyResources(this.mnuOpen, "mnuOpen");
            this.mnuOpen.Name = "mnuOpen";            
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // mnuStart
            // 
            resources.ApplyResources(this.mnuStart, "mnuStart");
            this.mnuStart.Image = global::TestConversionPDF2CADDYTIFF.Properties.Resources.media_play_green;            
            this.mnuStart.Name = "mnuStart";            
            // 
            // mnuStop
            // 
            resources.ApplyResources(this.mnuStop, "mnuStop");
            this.mnuStop.Image = global::TestConversionPDF2CADDYTIFF.Properties.Resources.media_stop_red;
            this.mnuStop.Name = "mnuStop";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // mnuExit
            // 
            resources.ApplyResources(this.mnuExit, "mnuExit");
            this.mnuExit.Name = "mnuExit";            
            // 
            // MainForm            
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.mainToolStrip);
            this.Name = "MainForm";            
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.panelStatus.ResumeLayout(false);
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.ctxTray.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public MainForm(CM_PDF2CADDYTIFFApp app, CommonAboutControl aboutControl)
        {
            InitializeComponent();
            // The header text depends on the exact culture name. Only "de-DE" gets the German
            // text, so a culture such as "de-AT" gets the English one.
            this.panelStatus.HeaderText = "Processing status";
            string language = Thread.CurrentThread.CurrentCulture.Name;
            if (language == "de-DE")
            {
                this.panelStatus.HeaderText = "Verarbeitungs-Status";
            }
            this.app = app;
            this.aboutControl = aboutControl;         
            
            // The status control is given the same notify icon that this form updates.
            statusControl.Init(app, notifyIcon);
            // The service name is set before Init, so the monitor watches that service.
            ServiceStatusMon.SvcName = "CMPDF2TIFF";
            ServiceStatusMon.Init();
            // All later button and status updates run from this idle handler.
            Application.Idle += new EventHandler(Application_Idle);
            Utils.AppTitle = Resources.strAppTitle;

            btnStart.Click += (sender, e) => { Start(); };
            btnStop.Click += (sender, e) => { Stop(); };
            mnuStart.Click += (sender, e) => { Start(); };
            mnuStop.Click += (sender, e) => { Stop(); };
            mnuExit.Click += (sender, e) => { Close(); };
            mnuOpen.Click += (sender, e) =>
            {
                Visible = true;
                WindowState = FormWindowState.Normal;
                this.Activate();
                this.Focus();
            };
            btnSaveSettings.Click += (sender, e) => { SaveSettings(); };

            // A visible window is hidden when HideWhenMinimize is on and is brought to front
            // otherwise. A hidden window is shown, and is also restored and activated if it was
            // minimized.
            notifyIcon.DoubleClick += (sender, e) =>
            {
                if (this.Visible)
                {
                    if (app.Config.HideWhenMinimize == true)
                    {
                        this.Visible = false;
                    }
                    else
                    {
                        this.Activate();
                        this.Focus();
                    }
                }
                else
                {
                    this.Visible = true;
                    if (this.WindowState == FormWindowState.Minimized)
                    {
                        WindowState = FormWindowState.Normal;
                        this.Activate();
                        this.Focus();
                    }
                }
            };

            trayAnimate.Interval = 150;
            trayAnimate.Tick += (sender, e) =>
            {                
                // Example: when currentIconPos is 5, frame 5 is shown, the index rises to 6 and is
                // reset to 0 for the next tick.
                if (currentIconPos > 5) currentIconPos = 0;            
                notifyIcon.Icon = processingIcons[currentIconPos++];
                if (currentIconPos > 5) currentIconPos = 0;
            };          
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            try
            {
                // Start is enabled only when the monitor reports the service stopped and not
                // started, and Stop only in the reverse case. If neither holds, both stay
                // disabled.
                btnStart.Enabled = !ServiceStatusMon.IsStarted && ServiceStatusMon.IsStopped;
                btnStop.Enabled = !ServiceStatusMon.IsStopped && ServiceStatusMon.IsStarted;
                // Save settings is enabled exactly when Start is, that is, only while the service
                // is reported stopped.
                mnuStart.Enabled = this.btnSaveSettings.Enabled = btnStart.Enabled;
                mnuStop.Enabled = btnStop.Enabled;
                UpdateStatus();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        void Start()
        {            
            navigationControl.Validate();
            // If the user declines, nothing is sent to the service.
            if (!Utils.AskYesNo(Resources.strStartService)) return;
            // if not started ... start the service now
            if (!ServiceStatusMon.StartService())
            {
                // A failed start shows a fixed English message and leaves the buttons to the next
                // idle refresh.
                MessageBox.Show("The service can not be started.");
                return;
            }
        }
        void Stop()
        {
            // Same flow as Start: confirm first, then report a failure.
            if (!Utils.AskYesNo(Resources.strStopService)) return;
            if (!ServiceStatusMon.StopService())
            {
                MessageBox.Show("The service can not be stoped.");
                return;
            }
        }

        void SaveSettings()
        {
           
            try
            {
                // The wait cursor also ends when a check returns early, since leaving the using
                // block disposes it.
                using (new WaitCursor(this))
                {  
                    // The checks run in order: input empty, input missing, output empty, output
                    // missing. The first failure shows a message and returns before any config
                    // value changes.
                    if (string.IsNullOrEmpty(foldersControl.InputFolder))
                    {
                        Utils.DisplayMessage("Please type the input folder.");
                        return;
                    }
                    if (!Directory.Exists(foldersControl.InputFolder))
                    {
                        Utils.DisplayMessage("The input folder path is wrong.");
                        return;
                    }
                                
                    if (string.IsNullOrEmpty(foldersControl.OutputFolder))
                    {
                        Utils.DisplayMessage("Please type the output folder.");
                        return;
                    }
                    if (!Directory.Exists(foldersControl.OutputFolder))
                    {
                        Utils.DisplayMessage("The output folder path is wrong.");
                        return;
                    }

                    // Reached only after all four folder checks pass.
                    app.Config.InputFolder = foldersControl.InputFolder;
                    app.Config.OutputFolder = foldersControl.OutputFolder;
            
                    app.Config.DefaultProfile = profilesControl.GetCurrentDefaultProfile();

                    app.Config.EnableLog = logControl.EnableLog;
                    app.Config.MaxLogSizeKB = logControl.MaxLogSizeKB;
                   
                    // Any exception thrown while reading the pages or saving is caught below and
                    // shown as an error.
                    app.SaveConfig();
                }
            }
            catch (Exception ex) { Utils.DisplayError("Cannot save the settings - ", ex); }           
        }

        void UpdateStatus()
        {
            // The counters start at zero and stay zero unless the service is started and the
            // statistics are read.
            var totalFiles = 0;
            var processedFiles = 0;
            var errors = 0;
            string currentFile = "";
            // Update Tray
            string remoteStatus = "";
            if (ServiceStatusMon.IsStarted)
            {
                notifyIcon.Icon = Resources.CM_PDF2CADDYTIFF;
                // The statistics are requested only while the service is started.
                app.GetStatisticsRemote(out totalFiles, out processedFiles, out errors, out currentFile);
                // With zero total files the text reads Started / Waiting, otherwise Started /
                // Processing.
                if (totalFiles == 0) remoteStatus = String.Format("{0} / {1}", Resources.strStarted, Resources.strWaiting);
                else remoteStatus = String.Format("{0} / {1}", Resources.strStarted, Resources.strProcessing);
            }
            else if (ServiceStatusMon.IsStopped)
            {
                remoteStatus = Resources.strStopped;
                notifyIcon.Icon = trayStop;
            }
            // If the service is neither started nor stopped, zeros are passed and the tooltip ends
            // in "()".
            statusControl.UpdateStats(totalFiles, processedFiles, errors, currentFile);
            notifyIcon.Text = Resources.strAppTitle + "(" + remoteStatus + ")";
        }

        // Before the form UI will be initialized.
        void PreInitUI()
        {
            // The main content stays hidden while the splash fills the form, until PostInitUI
            // shows it again.
            splitContainer.Visible = false;
            mainToolStrip.Visible = false;            
            splashControl.Dock = DockStyle.Fill;
            this.Controls.Add(splashControl);            
            splashControl.Start();
            splashControl.SetStatus(Resources.strStatus1);
        }

        // After the form UI will be initialized.
        void PostInitUI()
        {
            splitContainer.Visible = true;
            mainToolStrip.Visible = true;
            // Runs after InitUI, inside the same timer tick.
            splashControl.Stop();
        }

        // The real form UI initialization.
        void InitUI()
        {
            // Update splash status
            splashControl.SetStatus(Resources.strStatus3);

            // Each page receives the app through Init. The options page also gets this form so it
            // can toggle the TrayIcon property.
            foldersControl = new FoldersControl();
            foldersControl.Init(app);
            
            profilesControl = new ProfilesControl();
            profilesControl.Init(app);

            processingControl = new ProcessingOptionsControl();
            processingControl.Init(app);

            appOptionsControl = new AppOptionsControl();
            appOptionsControl.Init(app, this);            
            // The flag is set before Close so that OnClosing returns without asking. The new
            // culture name is stored in app.Config.Lang.
            appOptionsControl.LanguageChanged += (sender, e) => 
            {
                isLanguageChanging = true;
                app.Config.Lang = Thread.CurrentThread.CurrentCulture.Name;
                this.Close();
            };
         
            logControl = new LogControl();
            logControl.Init(app);
            logControl.RefreshLog();
           
            // Pages are added in this order: folders, profiles, app options, processing options,
            // log, info.
            navigationControl.Items.Add(new NavigationItem(Resources.strNavFolders, Resources.folders24, foldersControl));
            navigationControl.Items.Add(new NavigationItem(Resources.strNavProfiles, Resources.profiles_preferences, profilesControl));
            navigationControl.Items.Add(new NavigationItem(Resources.strNavAppOptions, Resources.preferences, appOptionsControl));
            navigationControl.Items.Add(new NavigationItem(Resources.strNavProcessingOptions, Resources.gears_preferences, processingControl));
            navigationControl.Items.Add(new NavigationItem(Resources.strNavLog, Resources.history, logControl));
            navigationControl.Items.Add(new NavigationItem(Resources.strNavInfo, Resources.Info, aboutControl));

            navigationControl.LeftHeaderText = Resources.strAppTitle;

            statusControl.BackColor = SystemColors.Control;
            notifyIcon.Icon = Resources.CM_PDF2CADDYTIFF;
            notifyIcon.ContextMenuStrip = ctxTray;

            // The tray icon stays hidden unless the config enables it. AppOptionsControl can later
            // switch it on through TrayIcon.
            if (app.Config.TrayIcon)
            {
                notifyIcon.Visible = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.DrawGradientBackground = false;
            PreInitUI();
            // A Windows Forms timer ticks on the UI thread, so InitUI can create controls there.
            // Stopping the timer first makes the setup run only once, about one second after load.
            Timer t = new Timer();
            t.Tick += (ss, ee) =>
            {
                t.Stop();
                using (new WaitCursor(this))
                {
                    InitUI();
                    PostInitUI();
                }
            };
            t.Interval = 1000;
            t.Start();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The window hides to the tray only when it is minimized and both TrayIcon and
            // HideWhenMinimize are true.
            if (WindowState == FormWindowState.Minimized && app.Config.TrayIcon == true && app.Config.HideWhenMinimize == true)
            {
                this.Visible = false;
            }
        }

        protected override void OnClosing( CancelEventArgs e )
        {
            base.OnClosing( e );
            // A close caused by a language change skips the prompt. Any other close, including
            // Exit from the tray menu, asks first and is cancelled on No.
            if (isLanguageChanging == true)
            {
                return;
            }
            if (!Utils.AskYesNo(Resources.strAskExit)) e.Cancel = true;                
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (notifyIcon != null)
            {
                // The icon is hidden before it is disposed, so it does not stay in the
                // notification area after the form closes.
                notifyIcon.Visible = false;
                notifyIcon.Dispose();               
            }            
        }       

        /// <summary>
        /// AppOptionsControl sets this when its tray check box changes.
        /// </summary>
        public bool TrayIcon
        {
            set { notifyIcon.Visible = value; }
            get { return notifyIcon.Visible; }
        }

        public void ShowBalloon( string text, ToolTipIcon icon )
        {
            notifyIcon.BalloonTipText = text;
            notifyIcon.BalloonTipTitle = Resources.strAppTitle;
            notifyIcon.BalloonTipIcon = icon;
            // The balloon shows the app title over the given text and icon, with a timeout
            // argument of 500.
            notifyIcon.ShowBalloonTip( 500 );
        }

        /// <summary>
        /// Index of the next frame in processingIcons.
        /// </summary>
        int currentIconPos = 0;
    }
}
