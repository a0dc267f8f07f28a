using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BitMiracle.LibTiff.Classic;
using CM_PDF2CADDYTIFF;

namespace PDF2CADDYTIFF.Tests
{
    /// <summary>
    /// Makes the small files the tests feed the program: PDFs with a line of text per page and
    /// 1-bit G4 TIFF pages, and a temporary folder for each test.
    /// </summary>
    static class TestFiles
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pdf2caddytiff-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The config file of a test folder, named as the service names its own.
        /// </summary>
        public static string ConfigPath(string root)
        {
            return Path.Combine(root, "PDF2CADDYTIFF.xml");
        }

        /// <summary>
        /// Writes a config whose folders and profiles lie in the test folder, then builds the app on
        /// it as the service does.
        /// </summary>
        public static CM_PDF2CADDYTIFFApp CreateApp(string root)
        {
            ConverterProfile.profilesFolder = Path.Combine(root, "Profiles");
            CM_PDF2CADDYTIFFConfig config = new CM_PDF2CADDYTIFFConfig();
            config.InputFolder = Path.Combine(root, "Input");
            config.OutputFolder = Path.Combine(root, "Output");
            config.ErrorFolder = Path.Combine(root, "Error");
            config.Save(ConfigPath(root));
            CM_PDF2CADDYTIFFApp app = new CM_PDF2CADDYTIFFApp(ConfigPath(root));
            app.InitServerPort(8866);
            return app;
        }

        /// <summary>
        /// Runs the sc stand-in (first on PATH) and returns its output.
        /// </summary>
        public static string Sc(params string[] args)
        {
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("sc", string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            using (System.Diagnostics.Process sc = System.Diagnostics.Process.Start(start))
            {
                string output = sc.StandardOutput.ReadToEnd();
                sc.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// A file of the checkout, found from the test assembly's folder.
        /// </summary>
        public static string RepoPath(string relative)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "PDF2CADDYTIFF.slnx")))
                folder = Path.GetDirectoryName(folder);
            return Path.Combine(folder, relative);
        }

        /// <summary>
        /// Writes a PDF of pageCount pages of widthPt x heightPt points, "Page N" near the top left.
        /// </summary>
        public static void WritePdf(string path, int pageCount, int widthPt = 595, int heightPt = 842)
        {
            List<string> objects = new List<string>();
            string kids = "";
            for (int i = 0; i < pageCount; i++)
                kids += (4 + 2 * i) + " 0 R ";
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            for (int i = 0; i < pageCount; i++)
            {
                string content = "BT /F1 24 Tf 40 " + (heightPt - 60) + " Td (Page " + (i + 1) + ") Tj ET";
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + widthPt + " " + heightPt + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// Writes a white 1-bit CCITT G4 page of width x height pixels at 300 dpi with a black bar,
        /// in LibTiff's own layout (no Orientation, FillOrder or NewSubfileType tags). Mode "wb"
        /// writes it big-endian; the compression, rows per strip and resolution unit may differ.
        /// </summary>
        public static void WriteG4Tiff(string path, int width, int height, string mode = "w", Compression compression = Compression.CCITTFAX4, int rowsPerStrip = 0, ResUnit unit = ResUnit.INCH)
        {
            using (Tiff tiff = Tiff.Open(path, mode))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.COMPRESSION, compression);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                tiff.SetField(TiffTag.XRESOLUTION, 300.0);
                tiff.SetField(TiffTag.YRESOLUTION, 300.0);
                tiff.SetField(TiffTag.RESOLUTIONUNIT, unit);
                tiff.SetField(TiffTag.ROWSPERSTRIP, rowsPerStrip > 0 ? rowsPerStrip : height);
                byte[] row = new byte[(width + 7) / 8];
                for (int y = 0; y < height; y++)
                {
                    byte fill = (byte)(y >= 100 && y < 120 ? 0xFF : 0x00);
                    for (int x = 0; x < row.Length; x++)
                        row[x] = fill;
                    tiff.WriteScanline(row, y);
                }
            }
        }

        /// <summary>
        /// Counts the black pixels of a 1-bit MINISWHITE page inside the given rectangle.
        /// </summary>
        public static int CountBlack(Tiff tiff, int left, int top, int width, int height)
        {
            int count = 0;
            byte[] row = new byte[tiff.ScanlineSize()];
            // A G4 strip is read row by row from its start.
            for (int y = 0; y < top + height; y++)
            {
                tiff.ReadScanline(row, y);
                if (y >= top)
                    for (int x = left; x < left + width; x++)
                        if ((row[x / 8] & (0x80 >> (x % 8))) != 0)
                            count++;
            }
            return count;
        }
    }
}
