// Stand-in for the AForge.NET imaging library (AForge.Imaging.Filters.Grayscale): weighted
// RGB to 8-bit grey, written from the PDF to TIFF engine that calls it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Turns a 24 or 32 bpp colour bitmap into an 8bpp indexed bitmap with a grey palette, each
    /// grey being the weighted sum of R, G and B.
    /// </summary>
    public class Grayscale : IFilter
    {
        /// <summary>
        /// Ready-made filters with common weights.
        /// </summary>
        public static class CommonAlgorithms
        {
            /// <summary>
            /// R 0.5, G 0.419, B 0.081.
            /// </summary>
            public static readonly Grayscale RMY = new Grayscale(0.5, 0.419, 0.081);
        }

        private readonly double cr;
        private readonly double cg;
        private readonly double cb;

        private Grayscale(double cr, double cg, double cb)
        {
            this.cr = cr;
            this.cg = cg;
            this.cb = cb;
        }

        /// <summary>
        /// Only 24bppRgb and 32bpp (Rgb, Argb, PArgb) sources are taken; alpha is ignored. Any
        /// other format throws ArgumentException.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            int bpp;
            if (image.PixelFormat == PixelFormat.Format24bppRgb)
                bpp = 3;
            else if (image.PixelFormat == PixelFormat.Format32bppRgb || image.PixelFormat == PixelFormat.Format32bppArgb || image.PixelFormat == PixelFormat.Format32bppPArgb)
                bpp = 4;
            else
                throw new ArgumentException("Unsupported pixel format of the source image: " + image.PixelFormat);

            int w = image.Width;
            int h = image.Height;
            Rectangle rect = new Rectangle(0, 0, w, h);
            BitmapData src = image.LockBits(rect, ImageLockMode.ReadOnly, image.PixelFormat);
            byte[] srcBytes = new byte[src.Stride * h];
            Marshal.Copy(src.Scan0, srcBytes, 0, srcBytes.Length);
            int srcStride = src.Stride;
            image.UnlockBits(src);

            Bitmap result = CreateGrayscaleImage(w, h);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            BitmapData dst = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            byte[] dstBytes = new byte[dst.Stride * h];
            // Bytes are stored B, G, R (, A).
            for (int y = 0; y < h; y++)
            {
                int s = y * srcStride;
                int d = y * dst.Stride;
                for (int x = 0; x < w; x++, s += bpp, d++)
                {
                    dstBytes[d] = (byte)(cr * srcBytes[s + 2] + cg * srcBytes[s + 1] + cb * srcBytes[s]);
                }
            }
            Marshal.Copy(dstBytes, 0, dst.Scan0, dstBytes.Length);
            result.UnlockBits(dst);
            return result;
        }

        /// <summary>
        /// A new 8bpp indexed bitmap whose palette entry i is the grey (i, i, i).
        /// </summary>
        internal static Bitmap CreateGrayscaleImage(int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = bmp.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            bmp.Palette = palette;
            return bmp;
        }
    }
}
