/*
 * Hosts a processing engine as a Windows service: on start it builds the engine from an XML
 * settings file named after the app inside its config folder, binds it to server port 8866 and
 * starts it; on stop it stops the engine if one was created.
 */
using CM_PDF2CADDYTIFF;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;


namespace CM_PDF2CADDYTIFFSVC
{
    public class CM_PDF2CADDYTIFFSVC : ServiceBase
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";

        }
        public CM_PDF2CADDYTIFFSVC()
        {
            InitializeComponent();

        }

        CM_PDF2CADDYTIFFApp app;
        protected override void OnStart(string[] args)
        {
            try
            {
                string configPath = CM_PDF2CADDYTIFFApp.GetConfigFolderPath();
                // For example, a config folder "cfg" and app name "App" give the path cfg\App.xml.
                configPath = Path.Combine(configPath, CM_PDF2CADDYTIFFApp.GetAppName() + ".xml");
                app = new CM_PDF2CADDYTIFFApp(configPath);
                app.InitServerPort(8866);
                app.Start();
            }
            catch (Exception ex)
            {
                // The message is logged and the error passed on, so the service fails to start
                // instead of running with no engine.
                EventLog.WriteEntry(ex.Message);
                throw;
            }
        }

        protected override void OnStop()
        {
            // The engine is skipped when its constructor failed or never ran, since app is then
            // still null.
            if (app != null)
            {
                app.Stop();
            }
        }
    }
}
