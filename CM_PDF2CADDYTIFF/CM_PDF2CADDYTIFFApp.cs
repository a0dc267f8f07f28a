/*
 * Runs a folder-watching PDF conversion service and shares its progress through static
 * RemotingObject properties. The constructor loads or creates the config, applies its culture,
 * prepares the log and working folders, and registers itself as Current. Start builds a
 * FolderMonitor over the input folder for pdf files and a ParallelProcessing pool; each worker
 * calls ProcessingFunction, which runs a new ProcessingFiles on one file and updates the shared
 * counters. Stop shuts down remoting and the pool, empties the temp folder and resets the
 * counters, so Start must run again to resume. A static dictionary records user logins with a
 * 60-minute sliding expiry.
 */
using System;
using System.Collections.Generic;

using NETCommon.Logging;
using ProcessingFramework;
using System.IO;
using NETCommon.Shell;
using NETCommon.Variables;
using NETRemoting.Core;
using System.Threading;

namespace CM_PDF2CADDYTIFF
{
    public class CM_PDF2CADDYTIFFApp : MarshalByRefObject, IDisposable
    {

        #region Public properties
        /// <summary>
        /// Maps each user name to the time of their last accepted call; it is shared by all
        /// instances and guarded by locking on the dictionary itself.
        /// </summary>
        static internal Dictionary<string, DateTime> connectedUsers = new Dictionary<string, DateTime> ();
        public ParallelProcessing parallel;
        public FolderMonitor folderMonitor;
        /// <summary>
        /// Worker threads write these counters: errors and processedFiles rise through Interlocked,
        /// while totalFiles and currentFile are plain assignments; each change is copied to
        /// RemotingObject for remote readers.
        /// </summary>
        int totalFiles = 0;
        public int TotalFiles { get { return totalFiles; } set { totalFiles = value; } }
        int processedFiles = 0;
        public int ProcessedFiles { get { return processedFiles; } set { processedFiles = value; } }
        int errors = 0;
        public int Errors { get { return errors; } set { errors = value; } }
        string currentFile = "";
        public string CurrentFile { get { return currentFile; } set { currentFile = value; } }

        /// <summary>
        /// Set by GetStatisticsRemote and cleared by Stop.
        /// </summary>
        private RemotingObject client;

        /// <summary>
        /// Resolves variables such as CONFIG_FOLDER in the configured path.
        /// </summary>
        public String InputFolder { get { return CreateVariableSolver ().Solve(config.InputFolder ,true,"",false); } set { config.InputFolder = value; } }
        /// <summary>
        /// The setter stores the raw text, so variables are resolved again on every read; Start and
        /// ProcessingFunction read config directly and get the text without this resolution.
        /// </summary>
        public String OutputFolder { get { return CreateVariableSolver ().Solve(config.OutputFolder ,true,"",false); } set { config.OutputFolder = value; } }
        public String ErrorFolder { get { return CreateVariableSolver ().Solve(config.ErrorFolder ,true,"",false); } set { config.ErrorFolder = value; } }


        public LogFile Log { get { return log; } }
        public CM_PDF2CADDYTIFFConfig Config { get { return config; } }

        public String LogFilePath{ get { return logFilePath; } }

        /// <summary>
        /// A nonzero value makes Start watch subfolders and makes ProcessingFiles include the
        /// parent folder name in per-file folder names.
        /// </summary>
        public Int32 MonitoringMode { get { return config.MonitoringMode;} set{ config.MonitoringMode = value; } }

        public Int32 FolderMonitoring { get { return config.FolderMonitoring; } set { config.FolderMonitoring = value; } }

        /// <summary>
        /// Passed to the monitor only when Start runs, so a change takes effect on the next Start.
        /// </summary>
        public Int32 MaxFilesToRead { get { return config.MaxFilesToRead; } set { config.MaxFilesToRead = value; } }

        /// <summary>
        /// Each call builds a new solver whose CONFIG_FOLDER is the directory of the config file,
        /// e.g. a config path of Data\pdf2tiff.xml gives Data.
        /// </summary>
        public VariableSolver CreateVariableSolver ()
        {
            VariableSolver vs = new VariableSolver(true,true);
            vs.SetVariable ("CONFIG_FOLDER", Path.GetDirectoryName (configPath));
            return vs;
        }

        #endregion

        #region Public methods ClientsideService (Called from Client Side )
        /// <summary>
        /// Client-side call: it sets the static port to 8866, gets a client object and reads the
        /// statistics from it. All outputs are set to zero or empty first, so an unreachable server
        /// or a failed call returns those defaults instead of throwing.
        /// </summary>
        public void GetStatisticsRemote(out int totalFiles, out int processedFiles,
       out int errors, out string currentFile )
        {
            try
            {
                RemotingObject.Port = 8866;
                client = RemotingObject.GetClientRemotingObject();
                totalFiles = 0;
                processedFiles = 0;
                errors = 0;
                currentFile = "";
                if (client == null)
                    return;
                try
                {
                    client.GetStatistics (out totalFiles, out processedFiles, out errors ,out currentFile);
                }catch
                {}
            }
            catch
            {
                totalFiles = 0;
                processedFiles = 0;
                errors = 0;
                currentFile = "";
            }

        }
#endregion

        #region Private  / Protected  / Internal  methods
        /// <summary>
        /// Sliding session check: it returns true only if the user is known and their last accepted
        /// call was at most 60 minutes ago, and then renews the time to now. Example: stored 10:00,
        /// a check at 10:30 passes and stores 10:30; a check at 11:01 with 10:00 stored gives 61
        /// minutes and fails. An expired entry stays in the dictionary but is refused until
        /// AddConnectedUser records it again.
        /// </summary>
        static internal bool CheckConnectedUser(String user)
        {
            try
            {
                // check if user has inserted credentials before
                DateTime connectionTime;
                lock (connectedUsers)
                {
                    DateTime currentTime = DateTime.Now;
                    if (!connectedUsers.TryGetValue(user, out connectionTime))
                        return false;
                    TimeSpan ts = currentTime - connectionTime;
                    // The test is strictly greater, so exactly 60 minutes still passes.
                    if (ts.TotalMinutes > 60)
                    {
                        // User session has expired 
                        return false;
                    }
                    // Update last call time for current connected user
                    connectedUsers[user] = currentTime;
                    return true;
                }
            }
            catch
            {
                // General error
                return false;
            }
        }

        /// <summary>
        /// The indexer overwrites an existing entry, so a repeated login refreshes the time instead
        /// of throwing.
        /// </summary>
        static internal bool AddConnectedUser(String user)
        {
            try
            {
                lock (connectedUsers)
                {
                    connectedUsers[user] = DateTime.Now;
                    return true;
                }
            }
            catch
            {
                // General error
                return false;
            }
        }




        /// <summary>
        /// Worker callback that ParallelProcessing calls for each pdf found, possibly on several
        /// threads at once. A fresh ProcessingFiles per file keeps its sticky IsError flag from
        /// carrying over to the next file. Errors rise when ProcessFile sets IsError or throws; the
        /// processed count rises only when there was no error and ProcessFile returned true, so a
        /// locked or cancelled file counts as neither.
        /// </summary>
        void ProcessingFunction(FolderMonitor monitoredFolder, String pdfFilePath)
        {
            ProcessingFiles processing = new ProcessingFiles ();
            // Stop drops the fields while a slow worker may still run, so this call keeps its own.
            ParallelProcessing parallel = this.parallel;
            bool success = false;
            try
            {
                // Shared by all workers, so it shows whichever file was started last.
                currentFile = pdfFilePath;
                RemotingObject.CurrentFile = currentFile;

                ConverterProfile profile = new ConverterProfile ();
                PDF2TIFF pdf2Tiff = new PDF2TIFF ();
                pdf2Tiff.PdfaPathFile = pdfFilePath;

                processing.Log = log;
                processing.ParallelProcessing = parallel;
                // These are the raw config paths, not the variable-resolved properties.
                processing.InputFolder = config.InputFolder;
                processing.OutputFolder = config.OutputFolder;
                processing.ErrorFolder = config.ErrorFolder;
                processing.DefaultProfile = config.DefaultProfile;
                processing.IndexMonitoringMode = config.MonitoringMode;
                // ProcessFile fills this object from the default profile's XML before converting.
                processing.CurrentProfile = profile;

                success = processing.ProcessFile(pdfFilePath );
                if (processing.IsError)
                {
                    Interlocked.Increment (ref this.errors);
                    RemotingObject.Errors = errors;
                }
            }
            catch
            {
                Interlocked.Increment(ref this.errors);
                RemotingObject.Errors = errors;
            }
            finally
            {                
                if (!processing.IsError)
                {
                    if (success)
                    {
                        Interlocked.Increment(ref this.processedFiles);
                    }
                }
                // Recomputed after each file as files still in the monitor plus busy workers, e.g.
                // 5 files waiting and 2 workers running give 7, so the total shrinks as the queue
                // drains.
                totalFiles = monitoredFolder.GetFileCount() + parallel.GetRunningThreads();
                RemotingObject.ProcessedFiles = processedFiles;
                RemotingObject.TotalFiles = totalFiles;
            }
        }
        
        /// <summary>
        /// totalFiles is left as it is; Start and the statistics event recompute it.
        /// </summary>
        void ResetCounters()
        {
            currentFile = "";
            errors = 0;
            processedFiles = 0;
            RemotingObject.ProcessedFiles = processedFiles;
            RemotingObject.Errors = errors;
            RemotingObject.CurrentFile = currentFile;
        }

        /// <summary>
        /// Builds a new monitor and pool from the current config on every call, so config changes
        /// made while stopped take effect here.
        /// </summary>
        public void Start()
        {
            processedFiles = errors = 0;

            this.folderMonitor = new FolderMonitor ();
            if (config.MonitoringMode != 0)
            {
                folderMonitor.Subfolders = true;
            }
            folderMonitor.RootFolder = config.InputFolder ;
            folderMonitor.Extensions = new string [] { "pdf" };
            folderMonitor.BlockSize = config.MaxFilesToRead;

            this.parallel = new ParallelProcessing ();
            this.parallel.MaxThreads = config.NrFolderThreads;
            this.parallel.MonitoredFolders = new FolderMonitor[] { folderMonitor };

            this.parallel.ProcessingFunction = new ParallelProcessingFunctionDelegate (ProcessingFunction);            
            this.parallel.Start ();
            
            #region Start counting total nr of files
            // Counted after the pool starts, so workers that are already running are included.
            totalFiles = folderMonitor.GetFileCount() + parallel.GetRunningThreads();

            // The function handler may be called when the first remoting connection is made
            // or as long as the Client application calls at regular time intevals 
            RemotingObject.GetStatisticsEvent += new EventHandler(RemotingObject_GetStatisticsEvent);
            // A remoting failure is swallowed, so conversion goes on without remote statistics.
            try
            {
                RemotingObject.StartRemoting();
            }
            catch
            {
            }
            #endregion

        }

        /// <summary>
        /// Refreshes TotalFiles before a statistics reply. It reads parallel and folderMonitor,
        /// which Stop nulls, which is why Stop removes this handler before dropping them.
        /// </summary>
        void RemotingObject_GetStatisticsEvent(object sender, EventArgs e) 
        {
            RemotingObject.TotalFiles = this.parallel.GetRunningThreads() + this.folderMonitor.GetFileCount();

        }

        public void Stop()
        {
            try
            {
                RemotingObject.StopRemoting();
            }
            catch { }
            // A new delegate removes the earlier subscription, because delegates with the same
            // target and method are equal.
            RemotingObject.GetStatisticsEvent -= new EventHandler(RemotingObject_GetStatisticsEvent);

            
            {
                try
                {
                    // Waits up to 7 seconds for the workers to end. Whatever happens, the references
                    // are dropped and the temp files removed, so Start must build everything anew.
                    parallel.Stop(7);
                }
                catch { }
                finally
                {
                    parallel = null;
                    folderMonitor = null;
                    client = null;

                    // Clean Up Temp Directory
                    CleanUpTempFiles();
                }
            }
            // Publishes the zeroed counters to RemotingObject after teardown.
            ResetCounters();
        }
        
        /// <summary>
        /// A failed write is passed on, so the caller can tell that nothing was saved.
        /// </summary>
        public void SaveConfig()
        {
            config.Save(configPath);
        }

        #endregion

        #region Constructor/Destructor /Dispose
        /// <summary>
        /// Sets the static RemotingObject port; GetStatisticsRemote overwrites it with 8866 when
        /// called in the same process.
        /// </summary>
        public void InitServerPort (Int32 port)
        {
            RemotingObject.Port = port;
        }


        private CM_PDF2CADDYTIFFConfig config;
        private LogFile log;
        
        #region Singleton pattern
        /// <summary>
        /// Holds the last constructed instance; each constructor call replaces it, and Dispose does
        /// not clear it.
        /// </summary>
        static private CM_PDF2CADDYTIFFApp current = null;
        
        public static CM_PDF2CADDYTIFFApp Current { get { return current; } }


        private string configPath = "";
        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so plain concatenation yields a child
        /// folder of the temp path.
        /// </summary>
        private string tempDirectory = Path.GetTempPath() + @"PDF2TIFF_TempFiles";
        private string logFilePath = "";
        
        /// <summary>
        /// Config is loaded first, because the culture, the log settings and the working folders
        /// all come from it.
        /// </summary>
        public CM_PDF2CADDYTIFFApp(string configPath)
        {
            current = this;

            config = new CM_PDF2CADDYTIFFConfig();
            // A missing config file is first written from defaults, so Load always reads an
            // existing file.
            if (!File.Exists(configPath))
                config.Save(configPath);
            config.Load(configPath);
            this.configPath = configPath;

            // An invalid culture name is ignored and the thread keeps its culture; the setting
            // applies only to the constructing thread.
            try
            {
                if (Config.Lang != "")
                {
                    System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(Config.Lang);
                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
                }
            }
            catch
            { }

            // The log lives in a Log folder beside the config file; it is created empty up front
            // if absent.
            logFilePath = Path.Combine(Path.Combine(Path.GetDirectoryName(configPath), "Log"), "PDF2TIFF.LOG");
            if (!File.Exists(logFilePath))
            {
                if (!Directory.Exists(Path.Combine(Path.GetDirectoryName(configPath), "Log")))
                    Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(configPath), "Log"));
                File.Create(logFilePath).Close();
            }

            log = new LogFile(Path.Combine(Path.GetDirectoryName(configPath), "Log"), "PDF2TIFF.LOG");
            log.MaxLogSizeKB = Config.MaxLogSizeKB;
            log.Enabled = Config.EnableLog;
            log.Multithread = true;
            
            // Failures in profile creation or folder creation are swallowed, so construction still
            // completes.
            try
            {
                ConverterProfile.CreateDefaultProfile();
                string defaultProfileName = "Default";
                // The default profile is selected only if SafeFileExists finds this bare name.
                if (FileName.SafeFileExists(defaultProfileName))
                    Config.DefaultProfile = defaultProfileName;

                // Folders come from the raw config text, not the variable-resolved properties.
                DirectoryInfo inputFolderDI = new DirectoryInfo(Config.InputFolder);
                DirectoryInfo outputFolderDI = new DirectoryInfo(Config.OutputFolder);
                DirectoryInfo errorFolderDI = new DirectoryInfo(Config.ErrorFolder);
                if (!inputFolderDI.Exists)
                    inputFolderDI.Create();
                if (!outputFolderDI.Exists)
                    outputFolderDI.Create();
                if (!errorFolderDI.Exists)
                    errorFolderDI.Create();
            }
            catch
            {
            }


        }
        
        /// <summary>
        /// Returns the common application data folder plus PDF2TIFF, creating it first if needed.
        /// </summary>
        public static string GetConfigFolderPath()
        {
            String appFolder = Folders.GetCommonAppDataFolder ();
            appFolder = System.IO.Path.Combine(appFolder, "PDF2TIFF");
            FileName.SafeCreateFolder(appFolder);
            return appFolder;
        }

        public static string GetAppName()
        {
            return Properties.Resources.strAppName;
        }

        /// <summary>
        /// Deletes only the top-level files of the temp folder; subfolders and their contents
        /// remain. The return value is always 0.
        /// </summary>
        private int CleanUpTempFiles()
        {
            if (Directory.Exists(tempDirectory))
            {
                DirectoryInfo di = new DirectoryInfo(tempDirectory);

                FileInfo[] fis = di.GetFiles("*.*");
                foreach (FileInfo fi in fis)
                {
                    fi.Delete();
                }
            }
            return 0;
        }


        #endregion


        #region IDisposable Members

        /// <summary>
        /// Only saves the config and swallows any failure; it does not stop processing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                config.Save(configPath);
            }
            catch
            { }
        }

        #endregion

        #endregion

    }
}
