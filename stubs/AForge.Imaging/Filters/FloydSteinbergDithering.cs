// Stand-in for the AForge.NET imaging library (AForge.Imaging.Filters.FloydSteinbergDithering),
// written from the PDF to TIFF engine that calls it.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Floyd-Steinberg error diffusion of an 8bpp grayscale bitmap to black and white. The result
    /// is a new 8bpp indexed bitmap with a grey palette whose pixels are only 0 or 255.
    /// </summary>
    public class FloydSteinbergDithering : IFilter
    {
        /// <summary>
        /// A grey of at least this value (after the spread error is added) becomes white.
        /// </summary>
        private const int Threshold = 128;

        /// <summary>
        /// Only 8bpp indexed sources (as made by Grayscale) are taken; their palette is assumed
        /// to be grey, so the byte is the grey. Any other format throws ArgumentException.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format8bppIndexed)
                throw new ArgumentException("Unsupported pixel format of the source image: " + image.PixelFormat);

            int w = image.Width;
            int h = image.Height;
            Rectangle rect = new Rectangle(0, 0, w, h);
            BitmapData src = image.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            int stride = src.Stride;
            byte[] bytes = new byte[stride * h];
            Marshal.Copy(src.Scan0, bytes, 0, bytes.Length);
            image.UnlockBits(src);

            // Errors carried to the current and the next row, with one spare cell on each side.
            int[] errThis = new int[w + 2];
            int[] errNext = new int[w + 2];
            for (int y = 0; y < h; y++)
            {
                int row = y * stride;
                for (int x = 0; x < w; x++)
                {
                    int v = bytes[row + x] + errThis[x + 1];
                    int outV = v >= Threshold ? 255 : 0;
                    int e = v - outV;
                    bytes[row + x] = (byte)outV;
                    errThis[x + 2] += e * 7 / 16;
                    errNext[x] += e * 3 / 16;
                    errNext[x + 1] += e * 5 / 16;
                    errNext[x + 2] += e / 16;
                }
                int[] t = errThis;
                errThis = errNext;
                errNext = t;
                Array.Clear(errNext, 0, errNext.Length);
            }

            Bitmap result = Grayscale.CreateGrayscaleImage(w, h);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            BitmapData dst = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            // Both bitmaps are 8bpp of the same width, so they have the same stride.
            Marshal.Copy(bytes, 0, dst.Scan0, bytes.Length);
            result.UnlockBits(dst);
            return result;
        }
    }
}
