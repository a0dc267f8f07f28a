/*
 * Defines the application's settings as typed, named properties on top of ConfigFile. InitConfig
 * registers four sections (General, Folders, DefaultProfile, ProcessingOptions) with each
 * property's type and default. The public properties read and write those entries by their string
 * keys. The section fields are assigned only in InitConfig, so the properties depend on it having
 * run first. Load and Save only hand off to the base class, so reading and writing the file is
 * left entirely to ConfigFile.
 */
using AppConfig;
using System.Windows.Forms;
using System.IO;
using NETCommon.Shell;


namespace CM_PDF2CADDYTIFF
{
    public class CM_PDF2CADDYTIFFConfig : ConfigFile
    {
        protected override string ApplicationName
        {
            get { return Properties.Resources.strAppName; }
        }

        /// <summary>
        /// Each accessor below indexes one of these sections by a string key, so that key must be
        /// spelled exactly as it was passed to AddProperty, or the lookup finds a different entry
        /// or none.
        /// </summary>
        AppConfig.ConfigSection generalSection;
        AppConfig.ConfigSection foldersSection;
        AppConfig.ConfigSection defaultSection;
        AppConfig.ConfigSection processingSection;



        /// <summary>
        /// The base setup runs first, and then this class adds its own sections.
        /// </summary>
        protected override void InitConfig()
        {
            base.InitConfig();

            #region General section
            generalSection = AddSection("General", false, "General settings");

            generalSection.AddProperty("TrayIcon", typeof(bool), false);
            generalSection.AddProperty("HideWhenMinimize", typeof(bool), false);
            generalSection.AddProperty("Lang", typeof(string), "");
            
            generalSection.AddProperty("MaxLogSizeKB", typeof(int), 500);
            generalSection.AddProperty("LogEnabled", typeof(bool), true);
            #endregion

            #region Folders section
            // Only default paths are stored here, and no directory is created. For example, the
            // input default becomes the common application data folder, then PDF2TIFF, then Input.
            string programData = Folders.GetCommonAppDataFolder();
            programData = Path.Combine(programData, "PDF2TIFF");

            foldersSection = AddSection("Folders", true, "Input/Output/Archive/Error folder");
            foldersSection.AddProperty("InputFolder", typeof(string), Path.Combine(programData, "Input"));
            foldersSection.AddProperty("OutputFolder", typeof(string), Path.Combine(programData, "Output"));
            foldersSection.AddProperty("ErrorFolder", typeof(string), Path.Combine(programData,"Error"));
            #endregion

            #region Default Profile section
            defaultSection = AddSection("DefaultProfile", true, "Default Profile");

            defaultSection.AddProperty("DefaultProfileName", typeof(string), "Default");
            #endregion
            
            #region Processing Options section
            processingSection = AddSection("ProcessingOptions", false, "Processing options");

            processingSection.AddProperty("FolderMonitoring", typeof(int), 0);
            processingSection.AddProperty("MonitoringMode", typeof(int), 0);
            processingSection.AddProperty("MaxFilesToRead", typeof(int), 1000);
            // The stored key is spelled "ParalellProcessing". The ParallelProcessing property
            // reads this exact spelling, so changing one without the other, or without migrating
            // existing settings files, would break the lookup.
            processingSection.AddProperty("ParalellProcessing", typeof(bool), true);
            // The key is "NrFoldersThreads", while the accessor is named NrFolderThreads. Both
            // strings must stay in step.
            processingSection.AddProperty("NrFoldersThreads", typeof(int), 5);
            
            #endregion

        }
        /// <summary>
        /// Load and Save add no behaviour of their own, so any change to how settings are read or
        /// written belongs in ConfigFile.
        /// </summary>
        public override void Load(string filePath)
        {
            base.Load(filePath);

            
        }
        public override void  Save(string filePath)
        {
            base.Save(filePath);
        }

        #region Properties shortcuts
        
        public bool TrayIcon
        {
            get { return generalSection["TrayIcon"].BoolValue; }
            set { generalSection["TrayIcon"].BoolValue = value; }
        }

        public bool HideWhenMinimize
        {
            get { return generalSection["HideWhenMinimize"].BoolValue; }
            set { generalSection["HideWhenMinimize"].BoolValue = value; }
        }

      
        public int MaxLogSizeKB
        {
            get { return generalSection["MaxLogSizeKB"].IntValue; }
            set { generalSection["MaxLogSizeKB"].IntValue = value; }
        }
        /// <summary>
        /// The property name EnableLog differs from the stored key "LogEnabled". Search for the
        /// key, not the property name, when tracing saved values.
        /// </summary>
        public bool EnableLog
        {
            get { return generalSection["LogEnabled"].BoolValue; }
            set { generalSection["LogEnabled"].BoolValue = value; }
        }
        public string Lang
        {
            get { return generalSection["Lang"].StringValue; }
            set { generalSection["Lang"].StringValue = value; }
        }

        //Folders section
        public string InputFolder
        {
            get { return foldersSection["InputFolder"].StringValue; }
            set { foldersSection["InputFolder"].StringValue = value; }
        }
        public string OutputFolder
        {
            get { return foldersSection["OutputFolder"].StringValue; }
            set { foldersSection["OutputFolder"].StringValue = value; }
        }
        public string ErrorFolder
        {
            get { return foldersSection["ErrorFolder"].StringValue; }
            set { foldersSection["ErrorFolder"].StringValue = value; }
        }
        #endregion


        /// <summary>
        /// Reads the DefaultProfileName entry of the DefaultProfile section, which defaults to
        /// "Default".
        /// </summary>
        public string DefaultProfile
        {
            get { return defaultSection["DefaultProfileName"].StringValue; }
            set { defaultSection["DefaultProfileName"].StringValue = value; }
        }

        /// <summary>
        /// Maps onto the key spelled "ParalellProcessing" in ProcessingOptions.
        /// </summary>
        public bool ParallelProcessing
        {
            get { return processingSection["ParalellProcessing"].BoolValue; }
            set { processingSection["ParalellProcessing"].BoolValue = value; }
        }

        public int NrFolderThreads
        {
            get { return processingSection["NrFoldersThreads"].IntValue; }
            set { processingSection["NrFoldersThreads"].IntValue = value; }
        }
        public int FolderMonitoring
        {
            get { return processingSection["FolderMonitoring"].IntValue; }
            set { processingSection["FolderMonitoring"].IntValue = value; }
        }
        public int MonitoringMode
        {
            get { return processingSection["MonitoringMode"].IntValue; }
            set { processingSection["MonitoringMode"].IntValue = value; }
        }

        public int MaxFilesToRead
        {
            get { return processingSection["MaxFilesToRead"].IntValue; }
            set { processingSection["MaxFilesToRead"].IntValue = value; }
        }


    }
}
