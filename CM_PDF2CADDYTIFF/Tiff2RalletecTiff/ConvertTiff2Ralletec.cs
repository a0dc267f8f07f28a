using System;
using System.Collections.Generic;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using System.IO;
using System.Windows.Forms;

namespace Tiff2RalletecTiff
{
    /// <summary>
    /// Rewrites each page of a TIFF through LibTiff into a temporary file. If that file does not
    /// pass the IsCaddy check, it is then converted with ToCaddy.
    /// </summary>
    public class ConvertTiff2Ralletec
    {
        public static bool  Tiff2RalletecTiff(string tiff_in,  string tiff_out)
        {
            if (!File.Exists(tiff_in))
                return false;

            // GetTempFileName creates an empty file with a unique name. It is renamed to that name
            // plus the output's base name in the temp folder, so parallel conversions of pages
            // with the same name never share it; any existing file with that name is deleted first.
            string tmp_file = Path.GetTempFileName();
            string temp_file = Path.GetDirectoryName(tmp_file) + @"\" + Path.GetFileNameWithoutExtension(tmp_file) + "_" + Path.GetFileNameWithoutExtension(tiff_out) + @".tif";

            if (File.Exists(temp_file))
                File.Delete(temp_file);

            File.Move(tmp_file, temp_file);
            
            using (Tiff input = Tiff.Open(tiff_in, "r"))
            {
                // These two failures show a message box and return false. This needs a UI thread
                // and stops unattended processing until the message is dismissed.
                if (input == null)
                {
                    MessageBox.Show("Could not open incoming image."); 
                    File.Delete(temp_file);
                    return false;
                }

                if (input.IsTiled())
                {
                    MessageBox.Show("Could not process tiled image.");
                    File.Delete(temp_file);
                    return false;
                }

                using (Tiff output = Tiff.Open(temp_file, "w"))
                {
                    int pagesCount = input.NumberOfDirectories();
                    // The page index is a short, so a file with more than 32767 pages cannot be
                    // walked completely.
                    for (short page = 0; page < pagesCount; page++)
                    {
                        input.SetDirectory(page);
                        copyTags(input, output);
                        copyStrips(input, output);
                        output.WriteDirectory();
                    }


                }
            }



            //read the header tifftag and compare the ident
            TiffFile tiffFile = new TiffFile();
            // The result is true even when the file is already CADDY, in which case tiff_out is
            // not written, and false when ToCaddy refuses the page. The temporary file is deleted
            // before each return.
            if (tiffFile.Open(temp_file) == false)
            {
                File.Delete(temp_file);
                return false;
            }


            List<CaddyError> caddyErrors = new List<CaddyError>();
            bool ret = tiffFile.IsCaddy(ref caddyErrors);
            if (!ret)
                ret = tiffFile.ToCaddy(tiff_out);
   
            tiffFile.Close();
            File.Delete(temp_file);
            return ret;

            
        }

        /// <summary>
        /// Each file is rewritten in place, because the input path is also passed as the output
        /// path. Processing stops at the first failure, and files already converted stay converted.
        /// </summary>
        public bool ConvertToCADDYTIFF(List<string> tiffPaths)
        {
            if (tiffPaths.Count < 1)
                return false;

            try
            {
                foreach (string tiffPath in tiffPaths)
                {
                    if (!Tiff2RalletecTiff(tiffPath,tiffPath))
                        return false;
                }

            }
            catch (Exception e1)
            {
               throw new ConvertTIFFToCADDYException(CM_PDF2CADDYTIFF.Properties.Resources.strConversionTIFFailed + " ", e1);
            }

            return true;

        }


        // copy tiff tags from one image to another
        private static void copyTags( Tiff input, Tiff output )
        {
            // We need to set some values that control the size our output. If we 
            // didn't, the output image would be the same size as the input with
            // each strip being the same height as the input and one strip per row of the image
            for ( ushort i = 0; i < 65535; i++ )
            {
                // Every possible tag number is probed and any tag that is present is copied. The
                // whole image is then written as a single strip.
                TiffTag tag = (TiffTag)i;
                var fieldValue = input.GetField( tag );
                if ( fieldValue != null )
                    output.GetTagMethods().SetField( output, tag, fieldValue );
            }
            int ImageLength = input.GetField( TiffTag.IMAGELENGTH )[0].ToInt();
            output.SetField( TiffTag.ROWSPERSTRIP, ImageLength );
        }

        // copy strip data from one image to another
        private static void copyStrips( Tiff input, Tiff output )
        {
            // are the data in this input image compressed?
            bool encoded = false;
            var fieldValue = input.GetField( TiffTag.COMPRESSION );

            if ( fieldValue != null )
                encoded = fieldValue[0].ToInt() != (int)Compression.NONE;

            int stripCount = input.NumberOfStrips(); // how many strips make up the whole image
            int totalBytesWritten = 0;
            // The buffer holds every strip at the maximum strip size. Strips are packed one after
            // another at the running offset.
            byte[] stripsData = new byte[stripCount * input.StripSize()];

            for ( int stripIndex = 0; stripIndex < stripCount; stripIndex++ )
            {
                // read the strip from the input image into the buffer
                int bytesRead = readStrip( input, stripIndex, stripsData, totalBytesWritten, encoded );
                totalBytesWritten += bytesRead;
            }

            writeStrip( output, stripsData, totalBytesWritten, encoded );
        }

        private static int readStrip( Tiff image, int stripNumber, byte[] buffer, int offset, bool encoded )
        {
            // Compressed input is decoded when read and re-encoded when written. Uncompressed
            // input is copied as raw bytes.
            if ( encoded )
                return image.ReadEncodedStrip( stripNumber, buffer, offset, buffer.Length - offset );
            else
                return image.ReadRawStrip( stripNumber, buffer, offset, buffer.Length - offset );
        }

        private static void writeStrip( Tiff image, byte[] stripsData, int count, bool encoded )
        {
            if ( encoded )
                image.WriteEncodedStrip( 0, stripsData, count );
            else
                image.WriteRawStrip( 0, stripsData, count );

        }

      
    }
}
