using System;
using System.IO;
using System.Windows.Forms;

using CM_PDF2CADDYTIFF;
using NETCommon.UI.Quick;
using TestConversionPDF2CADDYTIFF.UI.Forms;

namespace TestConversionPDF2CADDYTIFF
{
    static class Program
    {
        /// <summary>
        /// Builds the engine on the same config file as the service and shows the main window,
        /// again after each language change, which closes it in the new culture.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string configPath = Path.Combine(CM_PDF2CADDYTIFFApp.GetConfigFolderPath(), CM_PDF2CADDYTIFFApp.GetAppName() + ".xml");
            using (CM_PDF2CADDYTIFFApp app = new CM_PDF2CADDYTIFFApp(configPath))
            {
                do
                {
                    MainForm.isLanguageChanging = false;
                    Application.Run(new MainForm(app, new CommonAboutControl(Properties.Resources.strAppTitle, typeof(Program).Assembly.GetName().Version.ToString())));
                }
                while (MainForm.isLanguageChanging);
            }
        }
    }
}
