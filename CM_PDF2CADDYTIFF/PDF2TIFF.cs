/*
 * Renders each page of a PDF into its own black-and-white TIFF file compressed with CCITT Group 4.
 * Before calling ConvertPDFToTIFF, the caller sets PdfaPathFile, OutputFolder and
 * ConverterProfile. Each page is rendered with GdPicture at the profile's DPI and centred on a
 * white A4 or Letter canvas, shrinking it if it is too large. It is then dithered with AForge,
 * optionally halved in size, and stamped with a "Demo version" text when the M1 check fails. Pages
 * are saved as 00000001.tif, 00000002.tif and so on in the output folder, and each saved path is
 * appended to TiffPaths. Any failure surfaces as ConvertPDFAToTIFFException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GdPicture9;
using System.Drawing;
using m1;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using AForge.Imaging;
using AForge.Imaging.Filters;

namespace CM_PDF2CADDYTIFF
{
    class PDF2TIFF
    {        
        /// <summary>
        /// mcl is created on the first InitMCL call. tested caches the outcome, so the check runs
        /// once per instance.
        /// </summary>
        private M1 mcl;
        private bool tested = false;

        private string outputFolder = "";
         public string OutputFolder
        {
            get { return outputFolder; }
            set { outputFolder = value; }
        }  
 
        private string pdfaPathFile = "";

        public string PdfaPathFile
        {
            get { return pdfaPathFile; }
            set { pdfaPathFile = value; }
        }


        /// <summary>
        /// Paths are only ever appended, never cleared, so repeated conversions on one instance
        /// accumulate entries.
        /// </summary>
        private List<string> tiffPaths = new List<string>();

        public List<string> TiffPaths
        {
            get { return tiffPaths; }
            set { tiffPaths = value; }
        }

        private ConverterProfile converterProfile = new ConverterProfile();

        public ConverterProfile ConverterProfile
        {
            get { return converterProfile; }
            set { converterProfile = value; }
        }
      
        /// <summary>
        /// Two keys are registered with GdPicture's LicenseManager on every construction, before
        /// ConvertPDFToTIFF creates any GdPicture object.
        /// </summary>
        public PDF2TIFF()
        {
            // Initialize the GD library
            LicenseManager oLicenseManager = new LicenseManager();
            oLicenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY");
            oLicenseManager.RegisterKEY("YOUR-GDPICTURE-SECOND-LICENSE-KEY");
        }
        private bool InitMCL()
        {
            if (mcl == null)
            {
                // V() is called only when mcl is first created, and tested becomes true when its
                // integer value is 2 or 3. Later calls return the cached tested without calling V
                // again.
                mcl = new M1("2PT", 0,  4);
                int i = Convert.ToInt32(mcl.V());
                tested = (i == 2 || i == 3);
            }
            return tested;
        }
        /// <summary>
        /// A false result switches on the watermark step during conversion.
        /// </summary>
        private bool Test()
        {
            return InitMCL();
        }

        public  void ConvertPDFToTIFF()
        {

            try
            {
                // A null path is not equal to "", so it reaches File.Exists, which returns false
                // for null and gives the wrong-path message.
                if (pdfaPathFile == "")
                    throw new ConvertPDFAToTIFFException(Properties.Resources.strPDFPathEmpty);

                if (!File.Exists(pdfaPathFile))
                    throw new ConvertPDFAToTIFFException(Properties.Resources.strPDFPathWrong);

                GdPicturePDF oGdPicturePDF = new GdPicturePDF();
                GdPictureStatus oStatusPDF = GdPictureStatus.OK;

                oStatusPDF = oGdPicturePDF.LoadFromFile(pdfaPathFile, false);
                if (oStatusPDF != GdPictureStatus.OK)
                    throw new ConvertPDFAToTIFFException(Properties.Resources.strUnableLoadPDF + " " + Properties.Resources.strStatusError + " " + oGdPicturePDF.GetStat());

                try
                {
                    // Convert the initial page rect from points to A4 (210mm x 297mm) or Letter (8.5in x 11in). (Optional)
                    int w = 0;
                    int h = 0;
                    // PDF pages are 1-based. The page number also becomes the output file name, so
                    // page 1 is written as 00000001.tif.
                    for (int i = 1; i <= oGdPicturePDF.GetPageCount(); i++)
                    {
                        oGdPicturePDF.SetMeasurementUnit(PdfMeasurementUnit.PdfMeasurementUnitPoint);
                        oStatusPDF = oGdPicturePDF.SelectPage(i);
                        if (oStatusPDF != GdPictureStatus.OK)
                            throw new ConvertPDFAToTIFFException(Properties.Resources.strUnableSelectPage + " " + i + ". " + Properties.Resources.strStatusError + " " + oGdPicturePDF.GetStat());

                        // A returned image ID of 0 means rendering failed. The image is 32-bit
                        // premultiplied ARGB at the profile's DPI.
                        int oimage = oGdPicturePDF.RenderPageToGdPictureImage(converterProfile.ConversionPdf2ImageDpi, false, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        if (oimage == 0)
                            throw new ConvertPDFAToTIFFException(Properties.Resources.strUnableRenderPage + " " + i + " " + Properties.Resources.strAsImage + " " + Properties.Resources.strStatusError + " " + oGdPicturePDF.GetStat());

                        using (GdPictureImaging oGdPictureImaging = new GdPictureImaging())
                        {
                            int output_dpi = converterProfile.ConversionPdf2ImageDpi;
                            // At 600 DPI with BetterQuality, the page is halved with bicubic
                            // interpolation and treated as 300 DPI from here on. The canvas size
                            // and the saved resolution therefore both use 300.
                            if (converterProfile.ConversionPdf2ImageDpi == 600 && converterProfile.BetterQuality)
                            {
                                //Scale down x2 using high quality mode to get the best quality for 600dpi input
                                int ow = oGdPictureImaging.GetWidth(oimage)/2;
                                int oh = oGdPictureImaging.GetHeight(oimage)/2;
                                oGdPictureImaging.Resize(oimage, ow, oh, InterpolationMode.HighQualityBicubic);
                                output_dpi = 300;

                            }

                            // The canvas size in pixels is inches times DPI plus 2. For example,
                            // Letter at 300 DPI gives (int)(8.5×300)+2 = 2552 by (int)(11×300)+2 =
                            // 3302. Any PageFormat other than "A4" gets Letter.
                            if (converterProfile.PageFormat == "A4")
                            {
                                int A4W = (int)(8.26F * output_dpi) + 2;
                                int A4H = (int)(11.69F * output_dpi) + 2;
                                // A page whose width is at most its height counts as portrait, so
                                // square pages are portrait. Wider pages swap the canvas to
                                // landscape.
                                if (oGdPictureImaging.GetWidth(oimage) <= oGdPictureImaging.GetHeight(oimage))
                                {
                                    w = A4W;
                                    h = A4H;
                                }
                                else
                                {
                                    w = A4H;
                                    h = A4W;
                                }
                            }
                            else
                            {
                                int LetterW = (int)(8.5F * output_dpi) + 2;
                                int LetterH = (int)(11F * output_dpi) + 2;
                                if (oGdPictureImaging.GetWidth(oimage) <= oGdPictureImaging.GetHeight(oimage))
                                {
                                    w = LetterW;
                                    h = LetterH;
                                }
                                else
                                {
                                    w = LetterH;
                                    h = LetterW;
                                }
                            }
                            int oimageWhite = oGdPictureImaging.CreateNewGdPictureImage(w, h, PixelFormat.Format32bppPArgb, Color.White);
                            oGdPictureImaging.SetHorizontalResolution(oimageWhite, output_dpi);
                            oGdPictureImaging.SetVerticalResolution(oimageWhite, output_dpi);

                            int pdf_w = oGdPictureImaging.GetWidth(oimage);
                            int pdf_h = oGdPictureImaging.GetHeight(oimage);
                            //check if page is bigger than to MAX allowed area size, resize to fit is required
                            if ((oGdPictureImaging.GetWidth(oimage) > w) || (oGdPictureImaging.GetHeight(oimage) > h))
                            {
                                float resize_factor_w = (float)pdf_w / (float)w;
                                float resize_factor_h = (float)pdf_h / (float)h;

                                if (resize_factor_w > resize_factor_h)
                                {
                                    pdf_w = w;
                                    pdf_h = (int)(pdf_h / resize_factor_w);
                                }
                                else
                                {
                                    pdf_h = h;
                                    pdf_w = (int)(pdf_w / resize_factor_h);
                                }
                            }

                            // These offsets centre the page. In the example above, wincr =
                            // (2552−1276)/2 = 638 and hincr = 0. With an odd difference, integer
                            // division leaves the extra pixel on the right or bottom edge.
                            int wincr = (w - pdf_w) / 2;
                            int hincr = (h - pdf_h) / 2;
                            oGdPictureImaging.DrawGdPictureImage(oimage, oimageWhite, wincr, hincr, pdf_w, pdf_h, InterpolationMode.HighQualityBicubic);

                            // The rendered page is released once it has been drawn onto the
                            // canvas. From here on only oimageWhite holds the page.
                            oGdPictureImaging.ReleaseGdPictureImage(oimage);

                            //convert image to 1Bpp Black&White on Tiff with TiffCompressionCCITT4
                            Bitmap outBMP = null;
                            int oimageToTiff = 0;
                            try
                            {
                                // Output file name
                                string fileNumber = i.ToString();
                                fileNumber = fileNumber.PadLeft(8, '0');
                                string outfile = Path.Combine(outputFolder, fileNumber + ".tif");

                                // Convert to Bitmap with a 24bppRgb pixel format
                                Bitmap bmp = oGdPictureImaging.GetBitmapFromGdPictureImage(oimageWhite);
                                // Any format other than 24bpp RGB is cloned into 24bpp RGB, and
                                // the source bitmap is disposed after cloning.
                                if (bmp.PixelFormat == PixelFormat.Format16bppGrayScale || System.Drawing.Image.GetPixelFormatSize(bmp.PixelFormat) > 32)
                                {
                                    bmp.Dispose();
                                    bmp = null;
                                }
                                else if (bmp.PixelFormat != PixelFormat.Format24bppRgb)
                                {
                                    Bitmap source = bmp;
                                    bmp = AForge.Imaging.Image.Clone(bmp, PixelFormat.Format24bppRgb);
                                    source.Dispose();
                                }

                                // Convert to black and white using the AForge dithering extension

                                Bitmap bmp_predithering = bmp;
                                // The RMY grayscale step feeds Floyd–Steinberg error diffusion,
                                // which sets each pixel to black or white while keeping the
                                // impression of grey tones.
                                bmp = Grayscale.CommonAlgorithms.RMY.Apply(bmp);
                                IFilter filter;
                                filter = new AForge.Imaging.Filters.FloydSteinbergDithering();
                                outBMP = filter.Apply(bmp);

                                // Both intermediate bitmaps are disposed here. Only outBMP lives
                                // on, and the finally block disposes it.
                                bmp.Dispose();
                                bmp = bmp_predithering;
                                bmp_predithering.Dispose();

                                // Convert the Bitmap to GdPictureImage
                                oimageToTiff = oGdPictureImaging.CreateGdPictureImageFromBitmap(outBMP);
                                //In case the pdf->tiff conversion was done to 600 dpi, scale the image before saving if SmallerFiles option is selected
                                if(output_dpi==600 && converterProfile.SmallerFiles)
                                {
                                    oGdPictureImaging.Resize(oimageToTiff, oGdPictureImaging.GetWidth(oimageToTiff)/2, 
                                        oGdPictureImaging.GetHeight(oimageToTiff)/2, InterpolationMode.NearestNeighbor);
                                    output_dpi = 300;
                                }

                                // Save to a TIFF file with the DPI of its pixels
                                oGdPictureImaging.SetHorizontalResolution(oimageToTiff, output_dpi);
                                oGdPictureImaging.SetVerticalResolution(oimageToTiff, output_dpi);

                                //GDPicture Watermark functionality
                                if(!Test())
                                {
                                    oGdPictureImaging.TiffSelectPage(oimageToTiff, 1);
                                    float dpi = (float)oGdPictureImaging.GetWidthInches(oimageToTiff);
                                    float dpiy = (float)oGdPictureImaging.GetHeightInches(oimageToTiff);
                                    using (AnnotationManager annotationMgr = new AnnotationManager())
                                    {
                                        annotationMgr.InitFromGdPictureImage(oimageToTiff);

                                        AnnotationText annotationText = annotationMgr.AddTextAnnot(dpi / 6, dpiy / 6, 2 * dpi / 3, 2 * dpiy / 3, "Demo version");
                                        annotationText.ForeColor = System.Drawing.Color.Black;
                                        annotationText.PreventBurning = false;
                                        annotationText.Rotation = -45;
                                        annotationText.Opacity = 0.4f;
                                        annotationText.BorderWidth = 0.1f;

                                        annotationText.Alignment = StringAlignment.Center;
                                        annotationText.LineAlignment = StringAlignment.Center;
                                        annotationText.FontSize = Math.Min(dpi, dpiy) * 6;
                                        annotationMgr.SaveAnnotationsToPage();
                                        annotationMgr.BurnAnnotationsToPage(false);
                                        annotationMgr.Close();
                                        annotationMgr.Dispose();
                                    }
                                }

                                // CCITT Group 4 compression is defined for bilevel images, so the
                                // image is reduced to 1 bit per pixel just before saving. A path
                                // is added to TiffPaths only after a successful save.
                                oGdPictureImaging.ConvertTo1Bpp(oimageToTiff);
                                if (oGdPictureImaging.SaveAsTIFF(oimageToTiff, outfile, TiffCompression.TiffCompressionCCITT4) != GdPictureStatus.OK)
                                    throw new ConvertPDFAToTIFFException(Properties.Resources.strUnableCreateImage + " " + i + "). " + Properties.Resources.strStatusError + " " + oGdPictureImaging.GetStat());

                                tiffPaths.Add(outfile);

                            }
                            finally
                            {
                                // These release calls run for every page, whether or not it
                                // succeeded, so an exception on one page does not leak that page's
                                // canvas, TIFF image or dithered bitmap.
                                oGdPictureImaging.ReleaseGdPictureImage(oimageToTiff);
                                oGdPictureImaging.ReleaseGdPictureImage(oimageWhite);
                                if (outBMP != null)
                                    outBMP.Dispose();
                            }
                        }


                    }
                }
                finally
                {
                    // The PDF is closed even when a page fails. If closing itself fails, its
                    // exception replaces the one already in flight.
                    if (oGdPicturePDF.CloseDocument() != GdPictureStatus.OK)
                        throw new ConvertPDFAToTIFFException(Properties.Resources.strUnableClosePDF + " " + Properties.Resources.strStatusError + " " + oGdPicturePDF.GetStat());
                }
            }
            catch (ConvertPDFAToTIFFException e1)
            {
                // Exceptions of this type propagate with their message unchanged. Any other
                // exception is wrapped below, with the original kept as InnerException.
                throw e1;
            }
            catch (Exception e1)
            {
                throw new ConvertPDFAToTIFFException(Properties.Resources.strConversionPDF2TIFFFailed + " ", e1);
            }
        }
    }

    /// <summary>
    /// Every failure in PDF2TIFF is reported with this type. The protected constructor lets it be
    /// rebuilt from serialized data.
    /// </summary>
    [Serializable]
    public class ConvertPDFAToTIFFException : Exception
    {
        public ConvertPDFAToTIFFException()
        { }
        public ConvertPDFAToTIFFException(string message) : base(message)
        { }
        public ConvertPDFAToTIFFException(string message, Exception innerException) : base(message, innerException)
        { }
        protected ConvertPDFAToTIFFException(
       System.Runtime.Serialization.SerializationInfo info,
       System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { }
    }

}
