using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace NETCommon.Logging
{
    /// <summary>
    /// A text log file that several threads and processes may write at once. Each write opens the
    /// file shared (FileShare.ReadWrite), appends and closes it, retrying briefly while another
    /// process holds it; a write that still fails is dropped, because a log failure must not stop
    /// the caller. Nothing here throws.
    /// Size rule: when MaxLogSizeKB is above 0 and a write would make the file pass that bound,
    /// the oldest lines are dropped first so that the newest half of the bound (whole lines) is
    /// kept, and the write follows it. A single block larger than the bound is still written whole.
    /// </summary>
    public class LogFile
    {
        #region Fields

        private const int Retries = 10;
        private const int RetryDelayMs = 50;

        /// <summary>
        /// Serialises writes of every LogFile of this process; other processes are met by retries.
        /// </summary>
        private static readonly object fileLock = new object();

        private string logFilePath;
        private bool enabled = true;
        private int maxLogSizeKB = 500;
        private bool multithread = false;
        private ThreadLocal<StringBuilder> threadBlock = new ThreadLocal<StringBuilder>(() => new StringBuilder());

        #endregion

        #region Constructor

        /// <summary>
        /// The log is folder/fileName. Neither is created here: the first write creates them.
        /// </summary>
        public LogFile(string folder, string fileName)
        {
            logFilePath = Path.Combine(folder, fileName);
        }

        #endregion

        #region Properties

        public string LogFilePath { get { return logFilePath; } }

        /// <summary>
        /// When false, WriteLine and WriteMainSeparator write nothing.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }

        /// <summary>
        /// Bound of the file in kilobytes (see the size rule above); 0 or less means no bound.
        /// </summary>
        public int MaxLogSizeKB { get { return maxLogSizeKB; } set { maxLogSizeKB = value; } }

        /// <summary>
        /// When true, each thread's lines are kept aside and written together as one block by
        /// EndThreadLog, so the lines of parallel threads do not interleave. Lines of a thread that
        /// ends without EndThreadLog are lost. When false, each line is written at once.
        /// </summary>
        public bool Multithread { get { return multithread; } set { multithread = value; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes one line, prefixed with the local time "yyyy-MM-dd HH:mm:ss". Without args the
        /// format is written as is; a format that does not match its args is written followed by
        /// the args.
        /// </summary>
        public void WriteLine(string format, params object[] args)
        {
            if (!enabled)
                return;
            try
            {
                string text;
                if (args == null || args.Length == 0)
                    text = format;
                else
                {
                    try
                    {
                        text = string.Format(format, args);
                    }
                    catch (FormatException)
                    {
                        text = format + " " + string.Join(" ", args);
                    }
                }
                Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes a line of '=' that opens a new section of the log, such as one file's processing.
        /// </summary>
        public void WriteMainSeparator()
        {
            if (!enabled)
                return;
            Write(new string('=', 80));
        }

        /// <summary>
        /// With Multithread, writes the lines this thread has kept since its last EndThreadLog as
        /// one block. Otherwise does nothing.
        /// </summary>
        public void EndThreadLog()
        {
            try
            {
                StringBuilder block = threadBlock.Value;
                if (block.Length == 0)
                    return;
                string text = block.ToString();
                block.Length = 0;
                AppendToFile(text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties the file. Lines kept by threads for a later EndThreadLog are not touched.
        /// </summary>
        public void Clear()
        {
            lock (fileLock)
            {
                Retry(() =>
                {
                    using (FileStream fs = new FileStream(logFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        fs.SetLength(0);
                    }
                });
            }
        }

        /// <summary>
        /// The lines of the file, read while others may write it; an empty array when the file is
        /// missing or cannot be read.
        /// </summary>
        public string[] ReadAllLines()
        {
            string[] lines = new string[0];
            Retry(() =>
            {
                if (!File.Exists(logFilePath))
                    return;
                using (FileStream fs = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                {
                    lines = reader.ReadToEnd().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
                    if (lines.Length == 1 && lines[0] == "")
                        lines = new string[0];
                }
            });
            return lines;
        }

        #endregion

        #region Private methods

        private void Write(string line)
        {
            try
            {
                if (multithread)
                    threadBlock.Value.Append(line).Append(Environment.NewLine);
                else
                    AppendToFile(line + Environment.NewLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends the text, first dropping the oldest lines when the size rule asks for it.
        /// </summary>
        private void AppendToFile(string text)
        {
            byte[] bytes = new UTF8Encoding(false).GetBytes(text);
            lock (fileLock)
            {
                Retry(() =>
                {
                    string folder = Path.GetDirectoryName(logFilePath);
                    if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                        Directory.CreateDirectory(folder);

                    using (FileStream fs = new FileStream(logFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        long bound = (long)maxLogSizeKB * 1024;
                        if (bound > 0 && fs.Length + bytes.Length > bound)
                            DropOldest(fs, Math.Min(bound / 2, bound - bytes.Length));
                        fs.Seek(0, SeekOrigin.End);
                        fs.Write(bytes, 0, bytes.Length);
                    }
                });
            }
        }

        /// <summary>
        /// Keeps at most the last keepBytes of the file, starting at a whole line.
        /// </summary>
        private static void DropOldest(FileStream fs, long keepBytes)
        {
            byte[] kept = new byte[0];
            if (keepBytes > 0)
            {
                long start = Math.Max(0, fs.Length - keepBytes);
                byte[] tail = new byte[fs.Length - start];
                fs.Seek(start, SeekOrigin.Begin);
                int read = 0;
                while (read < tail.Length)
                {
                    int n = fs.Read(tail, read, tail.Length - read);
                    if (n <= 0)
                        break;
                    read += n;
                }
                int from = 0;
                if (start > 0)
                {
                    int newline = Array.IndexOf(tail, (byte)'\n', 0, read);
                    from = newline < 0 ? read : newline + 1;
                }
                kept = new byte[read - from];
                Array.Copy(tail, from, kept, 0, kept.Length);
            }
            fs.SetLength(0);
            fs.Seek(0, SeekOrigin.Begin);
            fs.Write(kept, 0, kept.Length);
        }

        /// <summary>
        /// Runs the file action, retrying on IOException (file held by another process) for about
        /// half a second. Any failure after that is swallowed.
        /// </summary>
        private static void Retry(Action action)
        {
            for (int attempt = 0; attempt < Retries; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (IOException)
                {
                    Thread.Sleep(RetryDelayMs);
                }
                catch
                {
                    return;
                }
            }
        }

        #endregion
    }
}
