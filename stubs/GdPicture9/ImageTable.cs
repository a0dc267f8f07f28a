// Stand-in for the GdPicture 9 imaging SDK: the process-wide table of images by id that
// GdPicturePDF, GdPictureImaging and AnnotationManager share.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace GdPicture9
{
    /// <summary>
    /// Holds every image by its id (1, 2, ...; 0 is never used). The table is locked on each
    /// access, since files are converted on several threads at once; a single image is used by
    /// one thread at a time.
    /// </summary>
    internal static class ImageTable
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<int, Bitmap> images = new Dictionary<int, Bitmap>();
        private static int lastId = 0;

        /// <summary>
        /// Stores the bitmap (the table owns it from now on) and returns its new id.
        /// </summary>
        internal static int Add(Bitmap bmp)
        {
            lock (sync)
            {
                lastId++;
                images[lastId] = bmp;
                return lastId;
            }
        }

        /// <summary>
        /// The stored bitmap, or null for an unknown id.
        /// </summary>
        internal static Bitmap Get(int id)
        {
            lock (sync)
            {
                Bitmap bmp;
                images.TryGetValue(id, out bmp);
                return bmp;
            }
        }

        /// <summary>
        /// Puts a new bitmap under an existing id and disposes the old one.
        /// </summary>
        internal static void Replace(int id, Bitmap bmp)
        {
            Bitmap old;
            lock (sync)
            {
                old = images[id];
                images[id] = bmp;
            }
            if (old != bmp)
                old.Dispose();
        }

        /// <summary>
        /// Removes and disposes the image. Returns false for an unknown id.
        /// </summary>
        internal static bool Remove(int id)
        {
            Bitmap bmp;
            lock (sync)
            {
                if (!images.TryGetValue(id, out bmp))
                    return false;
                images.Remove(id);
            }
            bmp.Dispose();
            return true;
        }

        /// <summary>
        /// The stored bitmap in a format GDI+ can draw on: an indexed image (such as a dithered
        /// 8bpp or a 1bpp one) is first replaced by a 32bppArgb copy. Null for an unknown id.
        /// </summary>
        internal static Bitmap Drawable(int id)
        {
            Bitmap bmp = Get(id);
            if (bmp != null && (bmp.PixelFormat & PixelFormat.Indexed) != 0)
            {
                Bitmap copy = Copy(bmp, PixelFormat.Format32bppArgb);
                Replace(id, copy);
                bmp = copy;
            }
            return bmp;
        }

        /// <summary>
        /// A new bitmap of the same size and resolution in the given (not indexed) format.
        /// </summary>
        internal static Bitmap Copy(Bitmap source, PixelFormat format)
        {
            Bitmap result = new Bitmap(source.Width, source.Height, format);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.CompositingMode = CompositingMode.SourceCopy;
                Draw(g, source, new Rectangle(0, 0, source.Width, source.Height), InterpolationMode.NearestNeighbor);
            }
            return result;
        }

        /// <summary>
        /// Draws the whole source into dest (pixels). The edges are mirrored while scaling, so a
        /// scaled image does not fade out at its borders.
        /// </summary>
        internal static void Draw(Graphics g, Bitmap source, Rectangle dest, InterpolationMode mode)
        {
            g.InterpolationMode = mode;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                g.DrawImage(source, dest, 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
