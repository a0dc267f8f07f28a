// Stand-in for the AForge.NET imaging library (AForge.Imaging.Filters.IFilter), written from
// the PDF to TIFF engine that calls it.
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// A filter that makes a new bitmap from a source bitmap and leaves the source unchanged.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Returns the filtered image as a new bitmap; the caller owns and disposes it.
        /// </summary>
        Bitmap Apply(Bitmap image);
    }
}
