/*
 * Runs the service's jobs end to end on a CM_PDF2CADDYTIFFApp built from a config in a fresh
 * temporary folder. The jobs are: first-run setup, turning each PDF page into a 1-bit G4 TIFF that
 * TiffFile accepts as Caddy, handling a file that is not a PDF, reading statistics over .NET
 * Remoting, and rewriting a TIFF directly with ConvertTiff2Ralletec. Tests build the app through
 * CreateApp, which first clears every registered remoting channel. Conversions run in the
 * background and are awaited with WaitFor. Dispose stops the app only when it has a parallel
 * processor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using BitMiracle.LibTiff.Classic;
using CM_PDF2CADDYTIFF;
using Tiff2RalletecTiff;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// The service's jobs, through CM_PDF2CADDYTIFFApp as the service builds and starts it, on a
    /// config in a temporary folder.
    /// </summary>
    public class ServiceJobTests : IDisposable
    {
        readonly string root = TestFiles.NewFolder();
        /// <summary>
        /// The current test's app, kept here so that Dispose can stop it.
        /// </summary>
        CM_PDF2CADDYTIFFApp app;

        string ConfigPath { get { return TestFiles.ConfigPath(root); } }

        CM_PDF2CADDYTIFFApp CreateApp()
        {
            // Earlier tests of this process may have left a client channel that would keep the
            // service's own channel from registering; the service runs in a process of its own.
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
                ChannelServices.UnregisterChannel(channel);
            app = TestFiles.CreateApp(root);
            return app;
        }

        /// <summary>
        /// Polls every 200 ms for up to 120 seconds, then asserts the condition once more. A
        /// timeout therefore fails the test instead of passing silently.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(120);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(200);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Stops the app only when app.parallel is set, so a test that only builds the app
            // leaves it alone.
            if (app != null && app.parallel != null)
                app.Stop();
        }

        [Fact]
        public void FirstRunCreatesConfigDefaultProfileFoldersAndLog()
        {
            // profilesFolder is static, so it is pointed at this test's folder before the
            // constructor writes the default profile there.
            ConverterProfile.profilesFolder = Path.Combine(root, "Profiles");
            // Built directly on a config path that does not exist yet, bypassing CreateApp. The
            // constructor itself must therefore create the config, Default.xml, the log and the
            // input, output and error folders.
            app = new CM_PDF2CADDYTIFFApp(ConfigPath);

            Assert.True(File.Exists(ConfigPath));
            Assert.True(File.Exists(Path.Combine(root, "Profiles", "Default.xml")));
            Assert.True(File.Exists(Path.Combine(root, "Log", "PDF2TIFF.LOG")));
            Assert.True(Directory.Exists(app.Config.InputFolder));
            Assert.True(Directory.Exists(app.Config.OutputFolder));
            Assert.True(Directory.Exists(app.Config.ErrorFolder));
            Assert.Equal("Default", app.Config.DefaultProfile);
        }

        [Fact]
        public void PdfsInInputFolderBecomeOneCaddyTiffPerPageWithWatermark()
        {
            CreateApp().Start();
            // Two PDFs at once are converted on parallel workers.
            string[] names = { "drawing", "second" };
            foreach (string name in names)
                TestFiles.WritePdf(Path.Combine(root, "Input", name + ".pdf"), 2);

            // ProcessedFiles counts whole PDFs, so 2 means both two-page documents are done.
            WaitFor(() => app.ProcessedFiles == 2);
            foreach (string name in names)
            {
                string folder = Path.Combine(root, "Output", name);
                Assert.False(File.Exists(Path.Combine(root, "Input", name + ".pdf")));
                // Each PDF gets an output folder named after it, with one file per page named by
                // an 8-digit number counting from 1. A two-page PDF gives 00000001.tif and
                // 00000002.tif.
                Assert.Equal(new[] { "00000001.tif", "00000002.tif" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
                foreach (string tif in Directory.GetFiles(folder))
                {
                    using (Tiff tiff = Tiff.Open(tif, "r"))
                    {
                        Assert.Equal(1, tiff.GetField(TiffTag.BITSPERSAMPLE)[0].ToInt());
                        Assert.Equal((int)Compression.CCITTFAX4, tiff.GetField(TiffTag.COMPRESSION)[0].ToInt());
                        Assert.Equal(300f, tiff.GetField(TiffTag.XRESOLUTION)[0].ToFloat());
                        // The default 595 x 842-point page at 300 dpi is expected as the A4 size
                        // of 2480 x 3508 pixels.
                        Assert.Equal(2480, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                        Assert.Equal(3508, tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt());
                        // The page is blank in its middle, so black there is the watermark.
                        int black = TestFiles.CountBlack(tiff, 1040, 1550, 400, 400);
                        // The 400 x 400 square starting at (1040, 1550) centres on (1240, 1750),
                        // about the middle of 2480 x 3508. The test expects more than 1000 black
                        // pixels there.
                        Assert.True(black > 1000, black + " black pixels");
                    }
                    TiffFile caddy = new TiffFile();
                    Assert.True(caddy.Open(tif));
                    List<CaddyError> errors = new List<CaddyError>();
                    // IsCaddy fills errors with what it finds wrong, and their joined texts become
                    // the failure message.
                    Assert.True(caddy.IsCaddy(ref errors), tif + ": " + string.Join("; ", errors.Select(e => e.GetFullError())));
                }
            }
            string log = File.ReadAllText(app.LogFilePath);
            Assert.Contains("drawing.pdf", log);
            Assert.Contains("TIFF files converted to drawing-system TIFF.", log);
            // Both PDFs converted without a single error being counted.
            Assert.Equal(0, app.Errors);
        }

        [Fact]
        public void FileThatIsNotAPdfIsLoggedMovedToTheErrorFolderAndTheNextFileStillConverts()
        {
            CreateApp().Start();
            string bad = Path.Combine(root, "Input", "broken.pdf");
            // A file with a .pdf name but text inside, so the monitor picks it up and loading it
            // as a PDF fails.
            File.WriteAllText(bad, "this is not a PDF");
            WaitFor(() => !File.Exists(bad));
            // The failed file must reach the error folder unchanged.
            Assert.Equal("this is not a PDF", File.ReadAllText(Path.Combine(app.Config.ErrorFolder, "broken.pdf")));
            // The error count is awaited on its own, because the file leaving the input folder
            // does not prove that the count has already risen.
            WaitFor(() => app.Errors == 1);
            string good = Path.Combine(root, "Input", "next.pdf");
            TestFiles.WritePdf(good, 1);

            // After the failure, the next file must still be converted and removed from the input
            // folder.
            WaitFor(() => !File.Exists(good) && File.Exists(Path.Combine(root, "Output", "next", "00000001.tif")));
            Assert.Contains("Error: Unable to load the PDF document.", File.ReadAllText(app.LogFilePath));
        }

        [Fact]
        public void StatisticsOfTheRunningServiceReachAClientOverRemoting()
        {
            CreateApp().Start();
            string pdf = Path.Combine(root, "Input", "stats.pdf");
            TestFiles.WritePdf(pdf, 1);

            // A second start is refused and leaves the running channel open.
            Assert.Throws<InvalidOperationException>(() => NETRemoting.Core.RemotingObject.StartRemoting());
            int total = -1, processed = 0, errors = -1;
            string current = null;
            // A second app with its own config path in a subfolder acts as the client. The
            // statistics it reads must come from the running app, since only that app has
            // processed a file.
            CM_PDF2CADDYTIFFApp client = new CM_PDF2CADDYTIFFApp(Path.Combine(root, "client", "client.xml"));
            WaitFor(() =>
            {
                client.GetStatisticsRemote(out total, out processed, out errors, out current);
                return processed == 1;
            });

            // Once one file is processed, total and errors are expected to be 0, and current to be
            // the full path of the PDF just converted.
            Assert.Equal(0, total);
            Assert.Equal(0, errors);
            Assert.Equal(pdf, current);
        }

        [Fact]
        public void OrdinaryG4PageIsRewrittenInCaddyLayoutAndAnotherSizeIsRefused()
        {
            string a4 = Path.Combine(root, "a4.tif");
            string a4Out = Path.Combine(root, "a4-caddy.tif");
            // A valid G4 page at the A4 size of 2480 x 3508, but in LibTiff's plain layout, which
            // IsCaddy must refuse before the rewrite.
            TestFiles.WriteG4Tiff(a4, 2480, 3508);
            TiffFile before = new TiffFile();
            before.Open(a4);
            List<CaddyError> beforeErrors = new List<CaddyError>();
            Assert.False(before.IsCaddy(ref beforeErrors));

            // The rewrite must succeed and produce a file that opens and passes IsCaddy.
            Assert.True(ConvertTiff2Ralletec.Tiff2RalletecTiff(a4, a4Out));
            TiffFile after = new TiffFile();
            Assert.True(after.Open(a4Out));
            List<CaddyError> errors = new List<CaddyError>();
            Assert.True(after.IsCaddy(ref errors), string.Join("; ", errors.Select(e => e.GetFullError())));

            string small = Path.Combine(root, "small.tif");
            string smallOut = Path.Combine(root, "small-caddy.tif");
            TestFiles.WriteG4Tiff(small, 1000, 1000);
            // A 1000 x 1000 page is refused: the call returns false and leaves no output file
            // behind.
            Assert.False(ConvertTiff2Ralletec.Tiff2RalletecTiff(small, smallOut));
            Assert.False(File.Exists(smallOut));
        }
    }
}
