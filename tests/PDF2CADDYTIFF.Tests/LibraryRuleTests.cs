/*
 * Checks the library parts the service's processing rests on: LogFile's size bound, line format,
 * clearing, disabling and per-thread blocks, FolderMonitor's counting by extension and subfolder,
 * and ParallelProcessing's handing out of files to a limited number of workers. Each test works in
 * its own temporary folder from TestFiles.NewFolder, so the tests share no files. The parallel
 * test polls a real monitor until its folder is empty and no worker runs, then stops the workers
 * and checks what the processing function recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NETCommon.Logging;
using ProcessingFramework;
using Xunit;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// The log and the folder monitoring that the service's processing rests on.
    /// </summary>
    public class LibraryRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets a folder of
        /// its own.
        /// </summary>
        readonly string root = TestFiles.NewFolder();

        [Fact]
        public void LogStaysWithinItsSizeBoundAndKeepsTheNewestLines()
        {
            LogFile log = new LogFile(root, "bound.log");
            // With a 2 KB bound, 200 lines of about 40 characters each (a 19-character timestamp,
            // a space and the text), roughly 8 KB in all, must push older lines out, while the
            // last line written is kept.
            log.MaxLogSizeKB = 2;
            for (int i = 0; i < 200; i++)
                log.WriteLine("line {0} of the log", i);

            Assert.True(new FileInfo(log.LogFilePath).Length <= 2048);
            string[] lines = log.ReadAllLines();
            Assert.EndsWith("line 199 of the log", lines.Last());
            // Every line left after trimming must match in full: a timestamp, then the formatted
            // text. A line cut off by the trimming would fail here.
            Assert.All(lines, l => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d line \d+ of the log$", l));

            log.Clear();
            Assert.Empty(log.ReadAllLines());
            // Once the log is disabled, WriteLine is expected to write nothing, so the cleared log
            // stays empty.
            log.Enabled = false;
            log.WriteLine("not written");
            Assert.Empty(log.ReadAllLines());
        }

        [Fact]
        public void MultithreadLogWritesEachThreadsLinesAsOneBlock()
        {
            LogFile log = new LogFile(root, "threads.log");
            // In Multithread mode each thread's lines are expected to come out together, so the
            // file shows four unbroken runs of 20 lines and not an interleaving.
            log.Multithread = true;
            Thread[] threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                for (int i = 0; i < 20; i++)
                {
                    log.WriteLine("thread {0} line {1}", t, i);
                    // The sleep makes the four threads' writes overlap in time, so unbroken blocks
                    // in the file come from the log's grouping and not from one thread finishing
                    // before the next one starts.
                    Thread.Sleep(1);
                }
                // Each worker closes its own block after its 20 lines, and all 80 lines must be in
                // the file once every thread has been joined.
                log.EndThreadLog();
            })).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            foreach (Thread thread in threads)
                thread.Join();

            string[] lines = log.ReadAllLines();
            Assert.Equal(80, lines.Length);
            for (int block = 0; block < 4; block++)
            {
                // Word 3 of a line is the thread number: the timestamp takes words 0 and 1 and
                // "thread" is word 2. The blocks may come in any thread order, so each block's
                // thread is read from its first line.
                string thread = lines[block * 20].Split(' ')[3];
                for (int i = 0; i < 20; i++)
                    Assert.EndsWith("thread " + thread + " line " + i, lines[block * 20 + i]);
            }
        }

        [Fact]
        public void FolderMonitorCountsOnlyMatchingFilesAndSubfoldersWhenAsked()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            File.WriteAllText(Path.Combine(root, "a.pdf"), "");
            File.WriteAllText(Path.Combine(root, "b.PDF"), "");
            File.WriteAllText(Path.Combine(root, "c.txt"), "");
            File.WriteAllText(Path.Combine(root, "sub", "d.pdf"), "");
            FolderMonitor monitor = new FolderMonitor();
            monitor.RootFolder = root;
            // Extensions are given without the dot. b.PDF is expected to count and c.txt not, so
            // the match on the extension ignores case.
            monitor.Extensions = new[] { "pdf" };

            Assert.Equal(2, monitor.GetFileCount());
            monitor.Subfolders = true;
            // With Subfolders on, sub/d.pdf is the third match.
            Assert.Equal(3, monitor.GetFileCount());
            monitor.RootFolder = Path.Combine(root, "missing");
            // A root folder that does not exist is expected to give a count of 0, not an
            // exception.
            Assert.Equal(0, monitor.GetFileCount());
        }

        [Fact]
        public void ParallelProcessingHandsOutEachFileOnceWithinItsLimits()
        {
            for (int i = 0; i < 6; i++)
                File.WriteAllText(Path.Combine(root, "f" + i + ".pdf"), "");
            FolderMonitor monitor = new FolderMonitor();
            monitor.RootFolder = root;
            monitor.Extensions = new[] { "pdf" };
            monitor.BlockSize = 4;
            ParallelProcessing parallel = new ParallelProcessing();
            parallel.MaxThreads = 2;
            parallel.MonitoredFolders = new[] { monitor };
            List<string> handed = new List<string>();
            int running = 0, mostRunning = 0;
            parallel.ProcessingFunction = (folder, file) =>
            {
                // running counts the calls in progress. The highest value seen is recorded under
                // the lock and must reach MaxThreads, 2, and no more. The 300 ms sleep keeps calls
                // overlapping long enough for that to show.
                int now = Interlocked.Increment(ref running);
                lock (handed)
                {
                    handed.Add(file);
                    mostRunning = Math.Max(mostRunning, now);
                }
                Thread.Sleep(300);
                Interlocked.Decrement(ref running);
                // Deleting the file is what takes it out of the monitor's count, and that lets the
                // wait loop below end.
                File.Delete(file);
            };

            parallel.Start();
            DateTime end = DateTime.Now.AddSeconds(30);
            // Waits for both counts to reach zero, for at most 30 seconds. A worker can still be
            // running after it has deleted its file, so the folder being empty is not enough on
            // its own.
            while (monitor.GetFileCount() + parallel.GetRunningThreads() > 0 && DateTime.Now < end)
                Thread.Sleep(100);
            // After Stop, the test expects CancellationPending to be set and no thread left
            // running.
            parallel.Stop(5);

            Assert.True(parallel.CancellationPending);
            // Six calls over six distinct paths: each file was handed out exactly once.
            Assert.Equal(6, handed.Count);
            Assert.Equal(6, handed.Distinct().Count());
            Assert.Equal(2, mostRunning);
            Assert.Equal(0, parallel.GetRunningThreads());
        }
    }
}
