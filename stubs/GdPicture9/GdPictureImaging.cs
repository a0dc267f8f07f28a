// Stand-in for the GdPicture 9 imaging SDK's image functions: System.Drawing bitmaps kept by id,
// 1-bit CCITT G4 TIFF written with BitMiracle.LibTiff.NET, written from the PDF to TIFF engine's
// calls.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;

namespace GdPicture9
{
    /// <summary>
    /// Works on images by id. The ids come from one table shared by the whole process, so an id
    /// made by GdPicturePDF or by another GdPictureImaging object works here too.
    /// </summary>
    public class GdPictureImaging : IDisposable
    {
        /// <summary>
        /// The 4 x 4 ordered-dither matrix used by ConvertTo1Bpp.
        /// </summary>
        private static readonly int[] Bayer = { 0, 8, 2, 10, 12, 4, 14, 6, 3, 11, 1, 9, 15, 7, 13, 5 };

        private GdPictureStatus stat = GdPictureStatus.OK;

        /// <summary>
        /// Width in pixels; 0 for an unknown id.
        /// </summary>
        public int GetWidth(int imageId)
        {
            Bitmap bmp = Find(imageId);
            return bmp == null ? 0 : bmp.Width;
        }

        /// <summary>
        /// Height in pixels; 0 for an unknown id.
        /// </summary>
        public int GetHeight(int imageId)
        {
            Bitmap bmp = Find(imageId);
            return bmp == null ? 0 : bmp.Height;
        }

        /// <summary>
        /// Width in inches: pixels / horizontal resolution.
        /// </summary>
        public double GetWidthInches(int imageId)
        {
            Bitmap bmp = Find(imageId);
            return bmp == null ? 0 : bmp.Width / (double)bmp.HorizontalResolution;
        }

        /// <summary>
        /// Height in inches: pixels / vertical resolution.
        /// </summary>
        public double GetHeightInches(int imageId)
        {
            Bitmap bmp = Find(imageId);
            return bmp == null ? 0 : bmp.Height / (double)bmp.VerticalResolution;
        }

        /// <summary>
        /// Scales the image to width x height pixels with the given interpolation. The resolution
        /// is kept; an indexed image becomes 32bppArgb.
        /// </summary>
        public GdPictureStatus Resize(int imageId, int width, int height, InterpolationMode mode)
        {
            Bitmap bmp = ImageTable.Drawable(imageId);
            if (bmp == null || width <= 0 || height <= 0)
                return stat = GdPictureStatus.InvalidParameter;
            Bitmap result = new Bitmap(width, height, bmp.PixelFormat);
            result.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                ImageTable.Draw(g, bmp, new Rectangle(0, 0, width, height), mode);
            }
            ImageTable.Replace(imageId, result);
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// A new image of the given size and (not indexed) format, filled with the colour, at
        /// 96 dpi. Returns its id, or 0 on failure.
        /// </summary>
        public int CreateNewGdPictureImage(int width, int height, PixelFormat pixelFormat, Color backColor)
        {
            if (width <= 0 || height <= 0 || (pixelFormat & PixelFormat.Indexed) != 0)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
            Bitmap bmp = new Bitmap(width, height, pixelFormat);
            bmp.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(backColor);
            }
            stat = GdPictureStatus.OK;
            return ImageTable.Add(bmp);
        }

        public GdPictureStatus SetHorizontalResolution(int imageId, float resolution)
        {
            Bitmap bmp = Find(imageId);
            if (bmp == null || resolution <= 0)
                return stat = GdPictureStatus.InvalidParameter;
            bmp.SetResolution(resolution, bmp.VerticalResolution);
            return stat;
        }

        public GdPictureStatus SetVerticalResolution(int imageId, float resolution)
        {
            Bitmap bmp = Find(imageId);
            if (bmp == null || resolution <= 0)
                return stat = GdPictureStatus.InvalidParameter;
            bmp.SetResolution(bmp.HorizontalResolution, resolution);
            return stat;
        }

        /// <summary>
        /// Draws the whole source image, scaled to width x height pixels, onto the destination
        /// at (x, y) pixels.
        /// </summary>
        public GdPictureStatus DrawGdPictureImage(int srcImageId, int dstImageId, int x, int y, int width, int height, InterpolationMode mode)
        {
            Bitmap src = ImageTable.Get(srcImageId);
            Bitmap dst = ImageTable.Drawable(dstImageId);
            if (src == null || dst == null)
                return stat = GdPictureStatus.InvalidParameter;
            using (Graphics g = Graphics.FromImage(dst))
            {
                ImageTable.Draw(g, src, new Rectangle(x, y, width, height), mode);
            }
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// Removes the image from the table and frees it. An unknown id (such as 0) only gives
        /// InvalidParameter.
        /// </summary>
        public GdPictureStatus ReleaseGdPictureImage(int imageId)
        {
            return stat = ImageTable.Remove(imageId) ? GdPictureStatus.OK : GdPictureStatus.InvalidParameter;
        }

        /// <summary>
        /// A copy of the image, same format and resolution, that the caller owns and may dispose;
        /// the stored image is unchanged. Null for an unknown id.
        /// </summary>
        public Bitmap GetBitmapFromGdPictureImage(int imageId)
        {
            Bitmap bmp = Find(imageId);
            return bmp == null ? null : bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), bmp.PixelFormat);
        }

        /// <summary>
        /// Stores a copy of the bitmap (same format and resolution; the caller keeps and disposes
        /// its own) and returns the new id, or 0 for null.
        /// </summary>
        public int CreateGdPictureImageFromBitmap(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
            stat = GdPictureStatus.OK;
            return ImageTable.Add(bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat));
        }

        /// <summary>
        /// Images here have a single page, so only page 1 can be selected.
        /// </summary>
        public GdPictureStatus TiffSelectPage(int imageId, int page)
        {
            return stat = Find(imageId) != null && page == 1 ? GdPictureStatus.OK : GdPictureStatus.InvalidParameter;
        }

        /// <summary>
        /// Turns the image into 1bpp indexed (palette 0 black, 1 white) with a 4 x 4 ordered
        /// dither: a pixel of grey L (0-255, transparency counts as white) is black when L is
        /// below (Bayer + 0.5) * 16. Pure black and white, and anything under 8 or from 248 up,
        /// stay as they are; mid greys become a dot pattern of matching darkness, so a grey
        /// watermark stays visible over a black and white page without hiding it.
        /// </summary>
        public GdPictureStatus ConvertTo1Bpp(int imageId)
        {
            Bitmap bmp = Find(imageId);
            if (bmp == null)
                return stat;
            if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
                return stat = GdPictureStatus.OK;

            int w = bmp.Width;
            int h = bmp.Height;
            Rectangle rect = new Rectangle(0, 0, w, h);
            Bitmap argb = bmp.PixelFormat == PixelFormat.Format32bppArgb ? bmp : ImageTable.Copy(bmp, PixelFormat.Format32bppArgb);
            BitmapData src = argb.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[src.Stride * h];
            Marshal.Copy(src.Scan0, pixels, 0, pixels.Length);
            int srcStride = src.Stride;
            argb.UnlockBits(src);
            if (argb != bmp)
                argb.Dispose();

            Bitmap result = new Bitmap(w, h, PixelFormat.Format1bppIndexed);
            result.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            ColorPalette palette = result.Palette;
            palette.Entries[0] = Color.Black;
            palette.Entries[1] = Color.White;
            result.Palette = palette;
            BitmapData dst = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            byte[] bits = new byte[dst.Stride * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Bytes are B, G, R, A.
                    int s = y * srcStride + x * 4;
                    int a = pixels[s + 3];
                    int grey = (pixels[s + 2] * 299 + pixels[s + 1] * 587 + pixels[s] * 114) / 1000;
                    grey = (grey * a + 255 * (255 - a)) / 255;
                    if (grey >= Bayer[(y & 3) * 4 + (x & 3)] * 16 + 8)
                        bits[y * dst.Stride + (x >> 3)] |= (byte)(0x80 >> (x & 7));
                }
            }
            Marshal.Copy(bits, 0, dst.Scan0, bits.Length);
            result.UnlockBits(dst);
            ImageTable.Replace(imageId, result);
            return stat = GdPictureStatus.OK;
        }

        /// <summary>
        /// Writes a 1bpp image (see ConvertTo1Bpp) as a single-page TIFF: CCITT G4, min-is-white,
        /// the image's resolution in dots per inch, one strip. An existing file is overwritten.
        /// Any other image format gives InvalidParameter.
        /// </summary>
        public GdPictureStatus SaveAsTIFF(int imageId, string filePath, TiffCompression compression)
        {
            Bitmap bmp = Find(imageId);
            if (bmp == null)
                return stat;
            if (bmp.PixelFormat != PixelFormat.Format1bppIndexed || compression != TiffCompression.TiffCompressionCCITT4)
                return stat = GdPictureStatus.InvalidParameter;

            int w = bmp.Width;
            int h = bmp.Height;
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
            byte[] bits = new byte[data.Stride * h];
            Marshal.Copy(data.Scan0, bits, 0, bits.Length);
            int stride = data.Stride;
            bmp.UnlockBits(data);
            // In the TIFF a set bit is black; in the bitmap a set bit is palette entry 1.
            bool invert = bmp.Palette.Entries[1].GetBrightness() >= 0.5f;

            try
            {
                using (Tiff tif = Tiff.Open(filePath, "w"))
                {
                    if (tif == null)
                        return stat = GdPictureStatus.CannotWriteFile;
                    tif.SetField(TiffTag.IMAGEWIDTH, w);
                    tif.SetField(TiffTag.IMAGELENGTH, h);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 1);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
                    tif.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(TiffTag.XRESOLUTION, bmp.HorizontalResolution);
                    tif.SetField(TiffTag.YRESOLUTION, bmp.VerticalResolution);
                    tif.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
                    tif.SetField(TiffTag.ROWSPERSTRIP, h);
                    byte[] line = new byte[(w + 7) / 8];
                    for (int y = 0; y < h; y++)
                    {
                        for (int i = 0; i < line.Length; i++)
                        {
                            line[i] = invert ? (byte)~bits[y * stride + i] : bits[y * stride + i];
                        }
                        if (!tif.WriteScanline(line, y))
                            return stat = GdPictureStatus.CannotWriteFile;
                    }
                }
            }
            catch (Exception)
            {
                return stat = GdPictureStatus.CannotWriteFile;
            }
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
        /// Nothing to free: images stay in the shared table until ReleaseGdPictureImage.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The stored bitmap, setting the status to OK, or to InvalidParameter and null for an
        /// unknown id.
        /// </summary>
        private Bitmap Find(int imageId)
        {
            Bitmap bmp = ImageTable.Get(imageId);
            stat = bmp == null ? GdPictureStatus.InvalidParameter : GdPictureStatus.OK;
            return bmp;
        }
    }
}
