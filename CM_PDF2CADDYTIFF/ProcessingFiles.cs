/*
 * Converts one PDF per ProcessFile call. It checks that the file can be opened for read and write,
 * loads the named default profile from XML, renders the PDF to TIFF pages in the output folder or
 * in a unique per-file subfolder, and converts those TIFFs to CADDY format. It then archives or
 * deletes the PDF, or moves it to the error folder. The caller sets the folders, the profile name,
 * the log and the ParallelProcessing whose CancellationPending is polled between stages. Log must
 * be set before ProcessFile, since every path after the lock check writes to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Imaging;
using ProcessingFramework;
using Tiff2RalletecTiff;

using NETCommon.Logging;

using System.Xml;

namespace CM_PDF2CADDYTIFF
{
    public class ProcessingFiles
    {
        #region Fields

        private string inputFolder = "";
        private string outputFolder = "";
        private string errorFolder = "";

        private string defaultProfile = "";

        private ConverterProfile currentProfile = new ConverterProfile ();
        /// <summary>
        /// These converters and the XML document are reused across calls; the document is reloaded
        /// from disk on each ProcessFile.
        /// </summary>
        private PDF2TIFF pdfaToTif = new PDF2TIFF ();
        private ConvertTiff2Ralletec tiffToCaddy = new ConvertTiff2Ralletec ();
        private XmlDocument profileDocument = new XmlDocument ();

        /// <summary>
        /// Only its CancellationPending flag is read here.
        /// </summary>
        private ParallelProcessing parallelProcessing = new ParallelProcessing ();

        /// <summary>
        /// A nonzero value means input files may sit in subfolders, so per-file folder names also
        /// include the parent directory name.
        /// </summary>
        private int indexMonitoringMode = 0;

        private LogFile log;

        #endregion

        #region Properties

        public string InputFolder { get { return inputFolder; } set { inputFolder = value; } }
        public string OutputFolder { get { return outputFolder; } set { outputFolder = value; } }
        public string ErrorFolder { get { return errorFolder; } set { errorFolder = value; } }
        public string DefaultProfile { get { return defaultProfile; } set { defaultProfile = value; } }
        public int IndexMonitoringMode { get { return indexMonitoringMode; } set { indexMonitoringMode = value; } }
        public ConverterProfile CurrentProfile { get { return currentProfile; } set { currentProfile = value; } }
        public ParallelProcessing ParallelProcessing { get { return parallelProcessing; } set { parallelProcessing = value; } }
        public LogFile Log { get { return log; } set { log = value; } }

        #endregion

        /// <summary>
        /// Runs after a successful conversion. DeleteInput takes precedence over ArchiveInput, and
        /// with neither set the PDF stays where it is. Archiving moves the PDF (copy with
        /// overwrite, then delete) but only copies the TIFFs, so they also remain in the output
        /// folder.
        /// </summary>
        public void ArchiveDeleteFiles (string pdfPath, List<string> tiffPaths)
        {
            if (currentProfile.DeleteInput)
            {
                if (File.Exists (pdfPath))
                    File.Delete (pdfPath);
            }
            else if (currentProfile.ArchiveInput)
            {
                string archiveFolder = currentProfile.ArchiveFolder;
                if (currentProfile.MakeSubfolderEachFile)
                {
                    string fileFolderName = "";
                    string fileFolderNameFinal = "";

                    // if file is in a subfolder
                    if (this.indexMonitoringMode != 0)
                    {
                        FileInfo fileInfo = new FileInfo (pdfPath);
                        // Only the immediate parent is used, e.g. input\jobA\scan.pdf gives
                        // jobA\scan, which keeps same-named files from different subfolders apart.
                        fileFolderName = Path.Combine (fileInfo.Directory.Name, Path.GetFileNameWithoutExtension (pdfPath));
                        fileFolderNameFinal = Path.Combine (fileInfo.Directory.Name, Path.GetFileNameWithoutExtension (pdfPath));
                    }
                    else
                    {
                        fileFolderName = Path.GetFileNameWithoutExtension (pdfPath);
                        fileFolderNameFinal = Path.GetFileNameWithoutExtension (pdfPath);
                    }

                    // Picks a name not yet present in the archive: scan, then scan_01, scan_02 and
                    // so on; {1:00} pads to at least two digits, so index 100 gives scan_100.
                    Int32 index = 0;
                    while (Directory.Exists (Path.Combine (currentProfile.ArchiveFolder, fileFolderNameFinal)))
                    {
                        index++;
                        fileFolderNameFinal = String.Format ("{0}_{1:00}", fileFolderName, index);
                    }
                    archiveFolder = Path.Combine (currentProfile.ArchiveFolder, fileFolderNameFinal);
                }
                // Without per-file folders this is the archive root, and a file with the same name
                // overwrites the earlier one.
                if (!Directory.Exists (archiveFolder))
                    Directory.CreateDirectory (archiveFolder);
                if (File.Exists (pdfPath))
                {
                    File.Copy (pdfPath, Path.Combine (archiveFolder, Path.GetFileName (pdfPath)), true);
                    File.Delete (pdfPath);
                    log.WriteLine (Properties.Resources.strPDFArchived + " {0}", Path.Combine (archiveFolder, Path.GetFileName (pdfPath)));
                }
                foreach (String path in tiffPaths)
                {
                    if (File.Exists (path))
                    {
                        File.Copy (path, Path.Combine (archiveFolder, Path.GetFileName (path)), true);
                        log.WriteLine (Properties.Resources.strFileArchived + " {0}", Path.Combine (archiveFolder, Path.GetFileName (path)));
                    }
                }
            }
        }

        /// <summary>
        /// Set on a missing input or a failed or throwing conversion and never cleared, so it
        /// reports whether any failure occurred on this instance.
        /// </summary>
        bool isError = false;

        public Boolean IsError { get { return isError; } }

        #region Public Methods

        /// <summary>
        /// Returns false when the file is locked, missing or processing was cancelled; returns true
        /// otherwise, even if a conversion step failed. The caller must check IsError separately to
        /// tell success from failure. A failed PDF is moved to the error folder.
        /// </summary>
        public Boolean ProcessFile (string pdfPath)
        {
            string profilePath;

            // check if input file is not blocked by another program
            try
            {
                // Opening for ReadWrite fails while another process holds the file, so a locked
                // file returns false without setting isError, writing to the log or moving the
                // file.
                using (FileStream fs = File.Open (pdfPath, FileMode.Open, FileAccess.ReadWrite))
                {
                    fs.Close ();
                }
            }
            catch
            {
                return false;
            }

            // proceed with processing            
            log.WriteMainSeparator ();
            log.WriteLine (Properties.Resources.strStartProcessing);
            log.WriteLine (Properties.Resources.strPDFFile + " {0}", pdfPath);

            // Cancellation is checked between stages so that a stop request ends the work before
            // the next costly step.
            if (parallelProcessing.CancellationPending)
            {
                log.WriteLine (Properties.Resources.strProcessingCanceled);
                log.WriteLine (Properties.Resources.strEndProcessing);
                log.EndThreadLog ();
                return false;
            }

            if (!File.Exists (pdfPath))
            {
                isError = true;
                log.WriteLine (Properties.Resources.strThePDFFile + " '{0}' " + Properties.Resources.strDoesNotExist, pdfPath);
                log.WriteLine (Properties.Resources.strEndProcessing);
                log.EndThreadLog ();
                return false;
            }

            if (parallelProcessing.CancellationPending)
            {
                log.WriteLine (Properties.Resources.strProcessingCanceled);
                log.WriteLine (Properties.Resources.strEndProcessing);
                log.EndThreadLog ();
                return false;
            }

            // The profile is defaultProfile plus .xml in the profiles folder. This load is outside
            // the try, so a missing or malformed profile throws out of ProcessFile after the start
            // has been logged.
            profilePath = Path.Combine (ConverterProfile.profilesFolder, defaultProfile + ".xml");
            profileDocument.Load (profilePath);
            currentProfile.LoadXML (profileDocument.DocumentElement);
            log.WriteLine ("CONVERTER_PROFILE: {0}.", profilePath);

            pdfaToTif.PdfaPathFile = pdfPath;
            pdfaToTif.ConverterProfile = currentProfile;
            // Without per-file folders all TIFFs go straight into the output folder.
            string subfolder = outputFolder;
            if (currentProfile.MakeSubfolderEachFile)
            {
                string fileFolderName = "";
                string fileFolderNameFinal = "";

                // if file is in a subfolder
                if (this.indexMonitoringMode != 0)
                {
                    FileInfo fileInfo = new FileInfo (pdfPath);
                    fileFolderName = Path.Combine (fileInfo.Directory.Name, Path.GetFileNameWithoutExtension (pdfPath));
                    fileFolderNameFinal = Path.Combine (fileInfo.Directory.Name, Path.GetFileNameWithoutExtension (pdfPath));
                }
                else
                {
                    fileFolderName = Path.GetFileNameWithoutExtension (pdfPath);
                    fileFolderNameFinal = Path.GetFileNameWithoutExtension (pdfPath);
                }

                Int32 index = 0;
                // Same uniqueness rule as archiving, checked against the output folder: scan,
                // scan_01, scan_02 and so on.
                while (Directory.Exists (Path.Combine (outputFolder, fileFolderNameFinal)))
                {
                    index++;
                    fileFolderNameFinal = String.Format ("{0}_{1:00}", fileFolderName, index);
                }
                subfolder = Path.Combine (outputFolder, fileFolderNameFinal);
            }
            if (!Directory.Exists (subfolder))
                Directory.CreateDirectory (subfolder);
            pdfaToTif.OutputFolder = subfolder;

            try
            {
                pdfaToTif.ConvertPDFToTIFF ();
                String tifFiles = "";
                // Joins the paths with ", ", and i counts from 1 so no separator follows the last,
                // e.g. a, b and c give "a, b, c".
                if (pdfaToTif.TiffPaths.Count > 0)
                {
                    int i = 1;
                    foreach (String file in pdfaToTif.TiffPaths)
                    {
                        tifFiles += file + (i < pdfaToTif.TiffPaths.Count ? ", " : "");
                        i++;
                    }
                }
                log.WriteLine (Properties.Resources.strPDFConvertedTIFF + " {0}.", tifFiles);

                // A false return is counted as an error, and so is any exception below.
                if (!tiffToCaddy.ConvertToCADDYTIFF (pdfaToTif.TiffPaths))
                {
                    isError = true;
                    log.WriteLine (Properties.Resources.strError1 + " " + Properties.Resources.strErrTIFF2CADDYFailed);
                }
                else
                {
                    log.WriteLine (Properties.Resources.strTIFFConvertedCADDY);
                }

            }
            catch (ConvertPDFAToTIFFException ex)
            {
                // All three handlers act the same way: they set isError and log the message, so no
                // conversion exception leaves this method.
                isError = true;
                log.WriteLine (Properties.Resources.strError1 + " {0}.", ex.Message);
            }
            catch (ConvertTIFFToCADDYException ex)
            {
                isError = true;
                log.WriteLine (Properties.Resources.strError1 + " {0}.", ex.Message);
            }
            catch (Exception ex)
            {
                isError = true;
                log.WriteLine (Properties.Resources.strError1 + " {0}.", ex.Message);
            }

            // A stop request seen after conversion returns before archiving, so the TIFFs stay and
            // the PDF stays in the input folder.
            if (parallelProcessing.CancellationPending)
            {
                log.WriteLine (Properties.Resources.strProcessingCanceled);
                log.WriteLine (Properties.Resources.strEndProcessing);
                log.EndThreadLog ();
                return false;
            }

            // Archiving; a failed PDF goes to the error folder instead, so it is kept and not
            // processed again.
            try
            {
                if (isError)
                {
                    // Overwrite is on, so an earlier failed file with the same name in the error
                    // folder is replaced.
                    File.Copy (pdfPath, Path.Combine (errorFolder, Path.GetFileName (pdfPath)), true);
                    File.Delete (pdfPath);
                }
                else
                    ArchiveDeleteFiles (pdfPath, pdfaToTif.TiffPaths);
            }
            catch (Exception ex)
            {
                // An archiving failure is only logged; isError is unchanged and the method still
                // returns true.
                log.WriteLine (Properties.Resources.strErrArchiving + " {0}.", ex.Message);
            }

            log.WriteLine (Properties.Resources.strEndProcessing);
            log.EndThreadLog ();

            return true;
        }

        #endregion
    }
}
