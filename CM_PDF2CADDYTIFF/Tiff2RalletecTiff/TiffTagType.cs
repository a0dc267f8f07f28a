/*
 * Lists TIFF field type codes, with BYTE through RATIONAL numbered 1 to 5 as in the TIFF format.
 */
namespace Tiff2RalletecTiff
{
    public enum TiffTagType : int
    {
        BYTE = 1,
        ASCII,
        SHORT,	//2 bytes
        LONG,   //4 bytes
        RATIONAL
    }
}
