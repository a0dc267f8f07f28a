using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ProcessingFramework
{
    /// <summary>
    /// Hands the files of monitored folders to a processing function on parallel threads.
    /// Start launches one background scanner that, about every second, takes at most BlockSize
    /// waiting files of each folder and gives each to ProcessingFunction on its own background
    /// thread, with at most MaxThreads running at once. A file is never handed out while it is
    /// being processed; one still present afterwards is handed out again on a later scan.
    /// Exceptions from ProcessingFunction are swallowed. Constructing starts nothing.
    /// </summary>
    public class ParallelProcessing
    {
        #region Fields

        private const int ScanIntervalMs = 1000;
        private const int PollMs = 50;

        private int maxThreads = 1;
        private FolderMonitor[] monitoredFolders = new FolderMonitor[0];
        private ParallelProcessingFunctionDelegate processingFunction;

        private volatile bool cancellationPending = false;
        private int runningThreads = 0;
        private Thread scanner;

        #endregion

        #region Properties

        /// <summary>
        /// Most files processed at once; less than 1 counts as 1.
        /// </summary>
        public int MaxThreads { get { return maxThreads; } set { maxThreads = value; } }

        public FolderMonitor[] MonitoredFolders { get { return monitoredFolders; } set { monitoredFolders = value; } }

        public ParallelProcessingFunctionDelegate ProcessingFunction { get { return processingFunction; } set { processingFunction = value; } }

        /// <summary>
        /// Set by Stop. Processing functions may read it to end early.
        /// </summary>
        public bool CancellationPending { get { return cancellationPending; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts the scanner. Does nothing when it is already running. Throws
        /// InvalidOperationException when ProcessingFunction is not set.
        /// </summary>
        public void Start()
        {
            if (processingFunction == null)
                throw new InvalidOperationException("ProcessingFunction is not set.");
            if (scanner != null && scanner.IsAlive)
                return;

            cancellationPending = false;
            scanner = new Thread(ScanLoop);
            scanner.IsBackground = true;
            scanner.Name = "ParallelProcessing scanner";
            scanner.Start();
        }

        /// <summary>
        /// Sets CancellationPending and waits up to the given seconds for the scanner and the
        /// running functions to end. Threads still running then are left to end by themselves.
        /// </summary>
        public void Stop(int seconds)
        {
            cancellationPending = true;
            DateTime deadline = DateTime.Now.AddSeconds(Math.Max(0, seconds));

            Thread t = scanner;
            if (t != null)
            {
                int left = (int)Math.Max(0, (deadline - DateTime.Now).TotalMilliseconds);
                t.Join(left);
            }
            while (GetRunningThreads() > 0 && DateTime.Now < deadline)
                Thread.Sleep(PollMs);
        }

        /// <summary>
        /// Number of files being processed now.
        /// </summary>
        public int GetRunningThreads()
        {
            return Thread.VolatileRead(ref runningThreads);
        }

        #endregion

        #region Private methods

        private void ScanLoop()
        {
            while (!cancellationPending)
            {
                try
                {
                    FolderMonitor[] monitors = monitoredFolders ?? new FolderMonitor[0];
                    foreach (FolderMonitor monitor in monitors)
                    {
                        if (cancellationPending)
                            break;
                        if (monitor != null)
                            ScanFolder(monitor);
                    }
                }
                catch
                {
                }
                for (int waited = 0; waited < ScanIntervalMs && !cancellationPending; waited += PollMs)
                    Thread.Sleep(PollMs);
            }
        }

        /// <summary>
        /// Hands out at most BlockSize waiting files, waiting for a free thread before each.
        /// </summary>
        private void ScanFolder(FolderMonitor monitor)
        {
            List<string> files = monitor.GetWaitingFiles();
            int count = monitor.BlockSize > 0 ? Math.Min(monitor.BlockSize, files.Count) : files.Count;
            for (int i = 0; i < count; i++)
            {
                while (!cancellationPending && GetRunningThreads() >= Math.Max(1, maxThreads))
                    Thread.Sleep(PollMs);
                if (cancellationPending)
                    return;

                string file = files[i];
                if (!File.Exists(file) || !monitor.BeginProcessing(file))
                    continue;

                Interlocked.Increment(ref runningThreads);
                try
                {
                    Thread worker = new Thread(() => Process(monitor, file));
                    worker.IsBackground = true;
                    worker.Start();
                }
                catch
                {
                    monitor.EndProcessing(file);
                    Interlocked.Decrement(ref runningThreads);
                }
            }
        }

        private void Process(FolderMonitor monitor, string file)
        {
            try
            {
                ParallelProcessingFunctionDelegate function = processingFunction;
                if (function != null)
                    function(monitor, file);
            }
            catch
            {
            }
            finally
            {
                monitor.EndProcessing(file);
                Interlocked.Decrement(ref runningThreads);
            }
        }

        #endregion
    }
}
