// Stand-in for the GdPicture 9 imaging SDK: the status and option enums that the PDF to TIFF
// engine uses, written from its callers.
namespace GdPicture9
{
    /// <summary>
    /// The result of an SDK call. Only OK means success.
    /// </summary>
    public enum GdPictureStatus
    {
        OK = 0,
        GenericError,
        InvalidParameter,
        FileNotFound,
        UnsupportedFormat,
        ToolNotFound,
        CannotWriteFile
    }

    /// <summary>
    /// TIFF compressions SaveAsTIFF can write.
    /// </summary>
    public enum TiffCompression
    {
        TiffCompressionCCITT4
    }

    /// <summary>
    /// Units for PDF page measurements.
    /// </summary>
    public enum PdfMeasurementUnit
    {
        PdfMeasurementUnitPoint
    }
}
