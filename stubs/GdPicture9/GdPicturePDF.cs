// Stand-in for the GdPicture 9 imaging SDK's PDF reader: pages are counted with pdfinfo and
// rendered with pdftoppm (Debian's poppler-utils), written from the PDF to TIFF engine's calls.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GdPicture9
{
    /// <summary>
    /// One open PDF document. LoadFromFile copies the file into a temporary folder, so the
    /// source is not held open; CloseDocument removes that folder. Rendered pages go into the
    /// image table shared with GdPictureImaging.
    /// </summary>
    public class GdPicturePDF
    {
        private GdPictureStatus stat = GdPictureStatus.OK;
        private string workFolder = null;
        private string pdfCopy = null;
        private int pageCount = 0;
        private int selectedPage = 0;
        private PdfMeasurementUnit unit = PdfMeasurementUnit.PdfMeasurementUnitPoint;

        /// <summary>
        /// Opens the PDF and reads its page count with pdfinfo. A missing file gives FileNotFound,
        /// a file pdfinfo cannot read (not a PDF, damaged, encrypted) UnsupportedFormat. The
        /// second argument is accepted and ignored: the file is always copied, never held open.
        /// </summary>
        public GdPictureStatus LoadFromFile(string filePath, bool incremental)
        {
            CloseDocument();
            if (!File.Exists(filePath))
                return stat = GdPictureStatus.FileNotFound;

            workFolder = Path.Combine(Path.GetTempPath(), "gdpicture-stand-in", Guid.NewGuid().ToString("N"));
            pdfCopy = Path.Combine(workFolder, "document.pdf");
            try
            {
                Directory.CreateDirectory(workFolder);
                File.Copy(filePath, pdfCopy);
                string output;
                if (Run("pdfinfo", Quote(pdfCopy), out output) != 0)
                    stat = GdPictureStatus.UnsupportedFormat;
                else
                {
                    Match m = Regex.Match(output, @"^Pages:\s+(\d+)", RegexOptions.Multiline);
                    pageCount = m.Success ? int.Parse(m.Groups[1].Value) : 0;
                    stat = pageCount > 0 ? GdPictureStatus.OK : GdPictureStatus.UnsupportedFormat;
                }
            }
            catch (Win32Exception)
            {
                stat = GdPictureStatus.ToolNotFound;
            }
            catch (Exception)
            {
                stat = GdPictureStatus.GenericError;
            }
            if (stat != GdPictureStatus.OK)
            {
                GdPictureStatus failure = stat;
                CloseDocument();
                stat = failure;
            }
            return stat;
        }

        /// <summary>
        /// Pages in the open document; 0 when none is open.
        /// </summary>
        public int GetPageCount()
        {
            stat = pdfCopy != null ? GdPictureStatus.OK : GdPictureStatus.GenericError;
            return pageCount;
        }

        /// <summary>
        /// Stores the unit for page measurements; nothing here measures pages yet.
        /// </summary>
        public GdPictureStatus SetMeasurementUnit(PdfMeasurementUnit unit)
        {
            this.unit = unit;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// Selects the page (1 to GetPageCount()) that RenderPageToGdPictureImage renders.
        /// </summary>
        public GdPictureStatus SelectPage(int page)
        {
            if (pdfCopy == null || page < 1 || page > pageCount)
                return stat = GdPictureStatus.InvalidParameter;
            selectedPage = page;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// Renders the selected page with pdftoppm at dpi, as a bitmap of the given pixel format
        /// (not indexed) carrying that resolution, and returns its image id; 0 on failure (see
        /// GetStat). The second argument is accepted and ignored.
        /// </summary>
        public int RenderPageToGdPictureImage(int dpi, bool renderFormFields, PixelFormat pixelFormat)
        {
            if (pdfCopy == null || selectedPage < 1 || dpi <= 0)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
            // Each call gets its own file name, so the folder never holds an old page.
            string prefix = Path.Combine(workFolder, "page-" + Guid.NewGuid().ToString("N"));
            string png = prefix + ".png";
            try
            {
                string output;
                string args = "-r " + dpi + " -f " + selectedPage + " -l " + selectedPage + " -png -singlefile " + Quote(pdfCopy) + " " + Quote(prefix);
                if (Run("pdftoppm", args, out output) != 0 || !File.Exists(png))
                {
                    stat = GdPictureStatus.GenericError;
                    return 0;
                }
                Bitmap page;
                using (Bitmap loaded = new Bitmap(png))
                {
                    page = ImageTable.Copy(loaded, pixelFormat);
                }
                page.SetResolution(dpi, dpi);
                stat = GdPictureStatus.OK;
                return ImageTable.Add(page);
            }
            catch (Win32Exception)
            {
                stat = GdPictureStatus.ToolNotFound;
                return 0;
            }
            catch (Exception)
            {
                stat = GdPictureStatus.GenericError;
                return 0;
            }
            finally
            {
                if (File.Exists(png))
                    File.Delete(png);
            }
        }

        /// <summary>
        /// Closes the document and removes its temporary copy. Rendered images stay in the table
        /// until released. Always OK.
        /// </summary>
        public GdPictureStatus CloseDocument()
        {
            if (workFolder != null && Directory.Exists(workFolder))
            {
                try
                {
                    Directory.Delete(workFolder, true);
                }
                catch (IOException)
                {
                }
            }
            workFolder = null;
            pdfCopy = null;
            pageCount = 0;
            selectedPage = 0;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// The status of the last call.
        /// </summary>
        public GdPictureStatus GetStat()
        {
            return stat;
        }

        /// <summary>
        /// Runs a program and waits for it; returns its exit code and standard output. Its error
        /// output is read and dropped. Throws Win32Exception when the program is not installed.
        /// </summary>
        private static int Run(string program, string arguments, out string output)
        {
            ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.CreateNoWindow = true;
            using (Process p = Process.Start(psi))
            {
                Task<string> errors = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                errors.Wait();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Quotes one argument for Mono, which splits the argument string the way a POSIX shell
        /// does: inside double quotes only \ " $ and ` need a backslash.
        /// </summary>
        private static string Quote(string arg)
        {
            return "\"" + Regex.Replace(arg, "[\\\\\"$`]", "\\$0") + "\"";
        }
    }
}
