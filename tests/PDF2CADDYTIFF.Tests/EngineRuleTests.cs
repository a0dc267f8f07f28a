/*
 * Exercises the rules the PDF to TIFF service relies on: saving and loading config with defaults,
 * the profile file operations, and the counters that name archive and output folders. It also
 * covers the resolution written for rendered pages and the TIFF checks and rewrites for the CADDY
 * format. Each Fact works inside its own folder from TestFiles.NewFolder, and the constructor
 * points the static ConverterProfile.profilesFolder there, so profiles written by one Fact are not
 * seen by another.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BitMiracle.LibTiff.Classic;
using CM_PDF2CADDYTIFF;
using NETCommon.Logging;
using Tiff2RalletecTiff;
using Xunit;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// The rules the service's jobs rest on: config, profiles, archive and output naming, and the
    /// drawing-system checks.
    /// </summary>
    public class EngineRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so every Fact gets a fresh
        /// folder here.
        /// </summary>
        readonly string root = TestFiles.NewFolder();

        public EngineRuleTests()
        {
            // profilesFolder is static, so it is set again before each Fact touches a profile;
            // without this, profiles would be read from and written to wherever the field last
            // pointed.
            ConverterProfile.profilesFolder = Path.Combine(root, "Profiles");
        }

        [Fact]
        public void ConfigRoundTripsAndKeysMissingFromTheFileKeepTheirDefaults()
        {
            string path = Path.Combine(root, "config.xml");
            CM_PDF2CADDYTIFFConfig config = new CM_PDF2CADDYTIFFConfig();
            // These asserts check the defaults of a new config before anything is saved or loaded.
            Assert.Equal(500, config.MaxLogSizeKB);
            Assert.True(config.EnableLog);
            Assert.Equal(5, config.NrFolderThreads);
            Assert.Equal(1000, config.MaxFilesToRead);
            Assert.Equal("Default", config.DefaultProfile);
            config.Save(path);
            config.Load(path);
            // After a save and load of the defaults, Lang comes back as an empty string rather
            // than null.
            Assert.Equal("", config.Lang);

            config.InputFolder = "/data/in";
            config.TrayIcon = true;
            config.NrFolderThreads = 2;
            config.Lang = "de-DE";
            config.Save(path);
            CM_PDF2CADDYTIFFConfig loaded = new CM_PDF2CADDYTIFFConfig();
            loaded.Load(path);
            Assert.Equal("/data/in", loaded.InputFolder);
            Assert.True(loaded.TrayIcon);
            Assert.Equal(2, loaded.NrFolderThreads);
            Assert.Equal("de-DE", loaded.Lang);

            // A file holding only the Folders section leaves every other setting at its default.
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // ChildNodes is a live list, so it is copied first; removing sections while iterating
            // the live list would skip nodes.
            foreach (XmlNode section in new List<XmlNode>(EnumerateChildren(doc.DocumentElement)))
                if (!section.OuterXml.Contains("InputFolder"))
                    doc.DocumentElement.RemoveChild(section);
            doc.Save(path);
            loaded = new CM_PDF2CADDYTIFFConfig();
            loaded.Load(path);
            Assert.Equal("/data/in", loaded.InputFolder);
            // TrayIcon and NrFolderThreads were saved as true and 2, but their sections are gone,
            // so Load leaves the defaults false and 5.
            Assert.False(loaded.TrayIcon);
            Assert.Equal(5, loaded.NrFolderThreads);
        }

        /// <summary>
        /// Wraps the non-generic XmlNodeList so that it can be passed to the List&lt;XmlNode&gt;
        /// constructor.
        /// </summary>
        static IEnumerable<XmlNode> EnumerateChildren(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
                yield return child;
        }

        [Fact]
        public void ProfilesAreCreatedCopiedRenamedAndDeletedByTheirRules()
        {
            ConverterProfile profile = new ConverterProfile();
            Assert.True(ConverterProfile.CreateDefaultProfile());
            // The second call finds Default already present and returns false without overwriting
            // it.
            Assert.False(ConverterProfile.CreateDefaultProfile());

            profile.PageFormat = "Letter";
            Assert.True(profile.CreateProfile("Letter"));
            Assert.False(profile.CreateProfile("Letter"));

            // A copy is never the default, and a taken name gets "-1".
            Assert.True(profile.CopyProfile("Default", "Copy of Default"));
            // Copying to a taken name still succeeds, and the new profile is stored as "Copy of
            // Default-1".
            Assert.True(profile.CopyProfile("Default", "Copy of Default"));
            ConverterProfile copy = new ConverterProfile();
            copy.FromFile("Copy of Default-1");
            Assert.False(copy.IsDefault);
            Assert.Equal("Copy of Default-1", copy.Name);
            Assert.False(profile.CopyProfile("Missing", "Other"));

            Assert.True(profile.RenameProfile("Letter", "US Letter"));
            // After the rename the old name no longer exists, so a second rename from it fails.
            Assert.False(profile.RenameProfile("Letter", "Again"));

            Assert.True(profile.DeleteProfile("Copy of Default"));
            Assert.False(profile.DeleteProfile("Copy of Default"));

            List<string> names = new List<string>();
            foreach (ConverterProfile p in ConverterProfile.GetProfiles())
                names.Add(p.Name);
            names.Sort();
            // Sorted first because GetProfiles gives no defined order; the deleted copy is gone
            // while the "-1" copy remains.
            Assert.Equal(new[] { "Copy of Default-1", "Default", "US Letter" }, names.ToArray());
            ConverterProfile letter = new ConverterProfile();
            letter.FromFile("US Letter");
            // The rename keeps the profile's settings, here the Letter page format set before it
            // was created.
            Assert.Equal("Letter", letter.PageFormat);
        }

        [Fact]
        public void ArchiveFoldersAreNamedAfterTheFileWithACounterWhenTaken()
        {
            ProcessingFiles processing = new ProcessingFiles();
            processing.Log = new LogFile(root, "test.log");
            processing.CurrentProfile.DeleteInput = false;
            processing.CurrentProfile.ArchiveInput = true;
            processing.CurrentProfile.ArchiveFolder = Path.Combine(root, "Archive");
            // The same page file is handed to all three archivings, and it must survive each one.
            string tif = Path.Combine(root, "00000001.tif");
            File.WriteAllText(tif, "page");

            // The first archiving uses the bare file name, and each later one adds a two-digit
            // counter: x, then x_01, then x_02.
            foreach (string expected in new[] { "x", "x_01", "x_02" })
            {
                string pdf = Path.Combine(root, "x.pdf");
                File.WriteAllText(pdf, "pdf");
                processing.ArchiveDeleteFiles(pdf, new List<string> { tif });
                Assert.False(File.Exists(pdf));
                Assert.True(File.Exists(Path.Combine(root, "Archive", expected, "x.pdf")));
                Assert.True(File.Exists(Path.Combine(root, "Archive", expected, "00000001.tif")));
            }
            // The PDF leaves its place on each round, but the page file is still here, so output
            // files are copied into the archive rather than moved.
            Assert.True(File.Exists(tif));

            // Deleting wins over archiving.
            processing.CurrentProfile.DeleteInput = true;
            string last = Path.Combine(root, "y.pdf");
            File.WriteAllText(last, "pdf");
            // With DeleteInput set, the PDF is removed and no archive folder named after it is
            // made, even though ArchiveInput is still true.
            processing.ArchiveDeleteFiles(last, new List<string>());
            Assert.False(File.Exists(last));
            Assert.False(Directory.Exists(Path.Combine(root, "Archive", "y")));
        }

        [Fact]
        public void ASecondPdfOfTheSameNameGoesToANumberedOutputFolder()
        {
            // Default must exist in this Fact's profiles folder, because ProcessFile is told to
            // use it by name.
            ConverterProfile.CreateDefaultProfile();
            string output = Path.Combine(root, "Output");
            foreach (string expected in new[] { "plan", "plan_01" })
            {
                string pdf = Path.Combine(root, "plan.pdf");
                TestFiles.WritePdf(pdf, 1);
                // A new ProcessingFiles is made each round, so the "_01" has to come from the
                // folder already on disk, not from state kept in the object.
                ProcessingFiles processing = new ProcessingFiles();
                processing.Log = new LogFile(root, "test.log");
                processing.OutputFolder = output;
                processing.DefaultProfile = "Default";
                Assert.True(processing.ProcessFile(pdf));
                Assert.False(processing.IsError);
                Assert.True(File.Exists(Path.Combine(output, expected, "00000001.tif")));
            }
        }

        [Fact]
        public void PagesRenderedAt600DpiAreTaggedWithTheResolutionOfTheirPixels()
        {
            // BetterQuality halves the render once, and SmallerFiles then leaves it alone; with
            // neither the page keeps 600 dpi.
            foreach (bool halved in new[] { true, false })
            {
                ConverterProfile profile = new ConverterProfile();
                profile.ConversionPdf2ImageDpi = 600;
                profile.BetterQuality = profile.SmallerFiles = halved;
                profile.CreateProfile("dpi" + halved);
                string pdf = Path.Combine(root, "dpi.pdf");
                TestFiles.WritePdf(pdf, 1);
                ProcessingFiles processing = new ProcessingFiles();
                processing.Log = new LogFile(root, "test.log");
                processing.OutputFolder = Path.Combine(root, "Output");
                // Only the written page is checked below, so ProcessFile's return value is ignored
                // here.
                processing.ErrorFolder = Directory.CreateDirectory(Path.Combine(root, "Error")).FullName;
                processing.DefaultProfile = "dpi" + halved;
                processing.ProcessFile(pdf);
                // Both rounds convert a PDF named dpi.pdf into the same output folder, so the
                // second round lands in dpi_01.
                string page = Path.Combine(root, "Output", halved ? "dpi" : "dpi_01", "00000001.tif");
                using (Tiff tiff = Tiff.Open(page, "r"))
                {
                    // Halved, the page is 2480 pixels wide and tagged 300 dpi; otherwise it is
                    // 4958 pixels wide and tagged 600 dpi. The tag follows the pixels actually
                    // written, not the dpi requested.
                    Assert.Equal(halved ? 2480 : 4958, tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt());
                    Assert.Equal(halved ? 300f : 600f, tiff.GetField(TiffTag.XRESOLUTION)[0].ToFloat());
                }
            }
        }

        [Fact]
        public void OnlyA4AndLetterAt300DpiWithinFivePixelsAreCaddySizes()
        {
            TiffFile file = new TiffFile();
            // A4 at 300 dpi is 3508 by 2480 and Letter is 3300 by 2550, accepted in either
            // orientation. 2478 by 3513 is off by 2 and 5 and passes, while 3514 is off by 6 and
            // fails.
            Assert.True(file.IsA4Letter(3508, 2480));
            Assert.True(file.IsA4Letter(2478, 3513));
            Assert.True(file.IsA4Letter(3300, 2550));
            Assert.True(file.IsA4Letter(2555, 3295));
            Assert.False(file.IsA4Letter(3514, 2480));
            Assert.False(file.IsA4Letter(2480, 2480));
            // A4 at 150 dpi has the right shape but the wrong size, so it is refused.
            Assert.False(file.IsA4Letter(1240, 1754));
        }

        [Fact]
        public void IsCaddyNamesEachDeviationOfAPage()
        {
            string path = Path.Combine(root, "small.tif");
            // A 1000 by 1000 page breaks both rules at once, and IsCaddy adds one error for each
            // rule it breaks.
            TestFiles.WriteG4Tiff(path, 1000, 1000);
            TiffFile file = new TiffFile();
            Assert.True(file.Open(path));
            List<CaddyError> errors = new List<CaddyError>();

            Assert.False(file.IsCaddy(ref errors));
            Assert.Contains(errors, e => e.err == "Some mandatory tags are missing");
            Assert.Contains(errors, e => e.err.StartsWith("Invalid dimensions for page: 1000x1000"));
            // Neither the size nor the missing tags can be repaired, so the page cannot be turned
            // into CADDY either.
            Assert.False(file.CanObtainCaddy());
        }

        [Fact]
        public void ToCaddyRewritesOrdinaryA4PagesAndRefusesAPageInSeveralStrips()
        {
            // A centimetre resolution unit and a big-endian file.
            TestFiles.WriteG4Tiff(Path.Combine(root, "cm.tif"), 2480, 3508, unit: ResUnit.CENTIMETER);
            TestFiles.WriteG4Tiff(Path.Combine(root, "mm.tif"), 2480, 3508, "wb");
            foreach (string name in new[] { "cm", "mm" })
            {
                TiffFile page = new TiffFile();
                Assert.True(page.Open(Path.Combine(root, name + ".tif")));
                string output = Path.Combine(root, name + "-caddy.tif");
                // The file name is passed as the assert message, so a failure shows which of the
                // two files broke.
                Assert.True(page.ToCaddy(output), name);

                TiffFile caddy = new TiffFile();
                Assert.True(caddy.Open(output));
                List<CaddyError> errors = new List<CaddyError>();
                Assert.True(caddy.IsCaddy(ref errors), name + ": " + string.Join("; ", errors.ConvertAll(e => e.GetFullError())));
                using (Tiff tiff = Tiff.Open(output, "r"))
                    Assert.Equal((int)ResUnit.INCH, tiff.GetField(TiffTag.RESOLUTIONUNIT)[0].ToInt());
            }

            // Group 3 and CCITT RLE pages without T4Options are reported, and ToCaddy does not throw.
            foreach (Compression compression in new[] { Compression.CCITTFAX3, Compression.CCITTRLE })
            {
                string ccitt = Path.Combine(root, compression + ".tif");
                TestFiles.WriteG4Tiff(ccitt, 2480, 3508, compression: compression);
                TiffFile page = new TiffFile();
                Assert.True(page.Open(ccitt));
                List<CaddyError> errors = new List<CaddyError>();
                Assert.False(page.IsCaddy(ref errors));
                // Record.Exception returns null when the call throws nothing; the result of
                // ToCaddy is not asserted here.
                Assert.Null(Record.Exception(() => page.ToCaddy(Path.Combine(root, compression + "-caddy.tif"))));
            }

            // A page in several strips is refused, as ToCaddy cannot write its strips.
            string strips = Path.Combine(root, "strips.tif");
            // With 1000 rows per strip, the 3508 rows are split into four strips.
            TestFiles.WriteG4Tiff(strips, 2480, 3508, rowsPerStrip: 1000);
            TiffFile multi = new TiffFile();
            Assert.True(multi.Open(strips));
            Assert.False(multi.ToCaddy(Path.Combine(root, "strips-caddy.tif")));
            // A refused rewrite leaves no partial output file behind.
            Assert.False(File.Exists(Path.Combine(root, "strips-caddy.tif")));
        }

        [Fact]
        public void CompleteNeededInsertsEveryMissingRequiredTagInTagOrder()
        {
            TiffPage page = new TiffPage();
            page.neededTags.FillNeeded();
            foreach (ushort tag in new ushort[] { 256, 257, 258, 259, 262, 277, 278, 279, 282, 283 })
            {
                // Ten of the required tags are added, in ascending order, and each one is marked
                // as present.
                page.entries.Add(new TiffEntry { tag = tag });
                page.neededTags.SetTag(tag);
            }

            // Five tags are inserted: 254, 266, 273, 274 and 296. Each goes in at its place in tag
            // order, not at the end of the list.
            Assert.Equal(5, page.CompleteNeeded());
            Assert.Equal(new ushort[] { 254, 256, 257, 258, 259, 262, 266, 273, 274, 277, 278, 279, 282, 283, 296 }, page.entries.ConvertAll(e => e.tag));
        }

        [Fact]
        public void GetStringDecodesAnAsciiValue()
        {
            TiffEntry entry = new TiffEntry { multi_values = System.Text.Encoding.ASCII.GetBytes("PDF2CADDYTIFF\0") };
            // The trailing NUL that ends a TIFF ASCII value is dropped from the returned string.
            Assert.Equal("PDF2CADDYTIFF", entry.GetString());
        }
    }
}
