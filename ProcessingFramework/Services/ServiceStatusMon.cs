using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace ProcessingFramework.Services
{
    /// <summary>
    /// Watches one Windows service through "sc query SvcName". Init starts a single background
    /// thread that asks about every second and keeps the answer; IsStarted and IsStopped only read
    /// that answer, so they never block. While the service is pending, not installed or sc fails,
    /// both are false. StartService and StopService run "sc start|stop SvcName" and refresh the
    /// kept answer at once.
    /// </summary>
    public static class ServiceStatusMon
    {
        #region Fields

        private const int PollIntervalMs = 1000;
        private const int QueryTimeoutMs = 15000;
        private const int ControlTimeoutMs = 120000;

        /// <summary>
        /// Values of the STATE line of sc query.
        /// </summary>
        private const int StateStopped = 1;
        private const int StateRunning = 4;

        private static readonly object initLock = new object();
        private static readonly Regex stateLine = new Regex(@"^\s*STATE\s*:\s*(\d+)", RegexOptions.Multiline);
        private static Thread pollThread;
        private static volatile string svcName = "";
        private static volatile int state = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Name of the watched service.
        /// </summary>
        public static string SvcName
        {
            get { return svcName; }
            set { svcName = value ?? ""; }
        }

        /// <summary>
        /// True when the last poll found the service running.
        /// </summary>
        public static bool IsStarted { get { return state == StateRunning; } }

        /// <summary>
        /// True when the last poll found the service stopped.
        /// </summary>
        public static bool IsStopped { get { return state == StateStopped; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Starts the background poll. Later calls do nothing.
        /// </summary>
        public static void Init()
        {
            lock (initLock)
            {
                if (pollThread != null)
                    return;
                pollThread = new Thread(PollLoop);
                pollThread.IsBackground = true;
                pollThread.Name = "ServiceStatusMon poll";
                pollThread.Start();
            }
        }

        /// <summary>
        /// Runs "sc start SvcName". True when sc succeeded.
        /// </summary>
        public static bool StartService()
        {
            return RunControl("start");
        }

        /// <summary>
        /// Runs "sc stop SvcName". True when sc succeeded.
        /// </summary>
        public static bool StopService()
        {
            return RunControl("stop");
        }

        /// <summary>
        /// The number of the STATE line of sc query's output (1 STOPPED, 2 START_PENDING,
        /// 3 STOP_PENDING, 4 RUNNING, ...); 0 when there is none, as when sc failed.
        /// </summary>
        public static int ParseState(string scOutput)
        {
            if (string.IsNullOrEmpty(scOutput))
                return 0;
            Match m = stateLine.Match(scOutput);
            int value;
            return m.Success && int.TryParse(m.Groups[1].Value, out value) ? value : 0;
        }

        #endregion

        #region Private methods

        private static bool RunControl(string command)
        {
            string output;
            bool ok = !string.IsNullOrEmpty(svcName) && ScCommand.Run(ControlTimeoutMs, out output, command, svcName) == 0;
            Refresh();
            return ok;
        }

        /// <summary>
        /// Queries the service once and keeps its state; 0 when sc fails.
        /// </summary>
        private static void Refresh()
        {
            string name = svcName;
            string output;
            if (string.IsNullOrEmpty(name) || ScCommand.Run(QueryTimeoutMs, out output, "query", name) != 0)
                state = 0;
            else
                state = ParseState(output);
        }

        private static void PollLoop()
        {
            while (true)
            {
                Refresh();
                Thread.Sleep(PollIntervalMs);
            }
        }

        #endregion
    }
}
