/*
 * Holds the TIFF 6.0 numbers needed to read and check a file's header and directory entries:
 * byte-order marks, field types, tag numbers and the Group 4 compression code. Field types and the
 * compression code appear both as constants and as enum members with equal values, so a comparison
 * by either form gives the same result.
 */
using System;

namespace Tiff2RalletecTiff
{
    /// <summary>
    /// TIFF 6.0 byte-order marks, field types, tag numbers and compression codes used by the
    /// drawing-system checks.
    /// </summary>
    public static class TiffConstants
    {
        // Byte-order marks: first byte of the header ("II" or "MM")
        public const byte TIFF_INTEL = 0x49;
        /// <summary>
        /// MM means multi-byte values after the header are stored most significant byte first,
        /// where II means least significant first.
        /// </summary>
        public const byte TIFF_MOTOROLA = 0x4D;

        // Field types
        public const UInt16 TIFF_SHORT = 3;
        /// <summary>
        /// A RATIONAL is two 32-bit unsigned values, numerator then denominator, so 8 bytes per
        /// value.
        /// </summary>
        public const UInt16 TIFF_RATIONAL = 5;

        // Tags
        public const UInt16 TIFFTAG_SUBFILETYPE = 255;
        /// <summary>
        /// TIFF requires a directory's entries to be sorted in ascending tag order, the order kept
        /// here.
        /// </summary>
        public const UInt16 TIFFTAG_IMAGEWIDTH = 256;
        public const UInt16 TIFFTAG_IMAGELENGTH = 257;
        public const UInt16 TIFFTAG_BITSPERSAMPLE = 258;
        public const UInt16 TIFFTAG_COMPRESSION = 259;
        public const UInt16 TIFFTAG_PHOTOMETRIC = 262;
        public const UInt16 TIFFTAG_THRESHHOLDING = 263;
        public const UInt16 TIFFTAG_CELLWIDTH = 264;
        public const UInt16 TIFFTAG_CELLLENGTH = 265;
        public const UInt16 TIFFTAG_FILLORDER = 266;
        public const UInt16 TIFFTAG_DOCUMENTNAME = 269;
        public const UInt16 TIFFTAG_IMAGEDESCRIPTION = 270;
        public const UInt16 TIFFTAG_MAKE = 271;
        public const UInt16 TIFFTAG_MODEL = 272;
        /// <summary>
        /// Pairs with StripByteCounts by index; with ImageLength 1000 and RowsPerStrip 256 there
        /// are 4 strips, and the last holds 232 rows.
        /// </summary>
        public const UInt16 TIFFTAG_STRIPOFFSETS = 273;
        public const UInt16 TIFFTAG_ORIENTATION = 274;
        public const UInt16 TIFFTAG_SAMPLESPERPIXEL = 277;
        public const UInt16 TIFFTAG_ROWSPERSTRIP = 278;
        public const UInt16 TIFFTAG_STRIPBYTECOUNTS = 279;
        public const UInt16 TIFFTAG_MINSAMPLEVALUE = 280;
        public const UInt16 TIFFTAG_MAXSAMPLEVALUE = 281;
        /// <summary>
        /// Stored as a RATIONAL in ResolutionUnit units; 300/1 with unit 2 means 300 pixels per
        /// inch.
        /// </summary>
        public const UInt16 TIFFTAG_XRESOLUTION = 282;
        public const UInt16 TIFFTAG_YRESOLUTION = 283;
        public const UInt16 TIFFTAG_PLANARCONFIG = 284;
        public const UInt16 TIFFTAG_PAGENAME = 285;
        public const UInt16 TIFFTAG_FREEOFFSETS = 288;
        public const UInt16 TIFFTAG_FREEBYTECOUNTS = 289;
        public const UInt16 TIFFTAG_GRAYRESPONSEUNIT = 290;
        public const UInt16 TIFFTAG_GRAYRESPONSECURVE = 291;
        public const UInt16 TIFFTAG_RESOLUTIONUNIT = 296;
        public const UInt16 TIFFTAG_PAGENUMBER = 297;
        public const UInt16 TIFFTAG_SOFTWARE = 305;
        public const UInt16 TIFFTAG_DATETIME = 306;
        public const UInt16 TIFFTAG_ARTIST = 315;
        public const UInt16 TIFFTAG_HOSTCOMPUTER = 316;
        public const UInt16 TIFFTAG_COLORMAP = 320;
        public const UInt16 TIFFTAG_EXTRASAMPLES = 338;
        public const UInt16 TIFFTAG_COPYRIGHT = 33432;

        // Compression
        public const UInt16 COMPRESSION_CCITTFAX4 = 4;
    }

    /// <summary>
    /// TIFF 6.0 field types.
    /// </summary>
    public enum TIFF_Type : ushort
    {
        /// <summary>
        /// Sizes in bytes: 1 for BYTE, ASCII, SBYTE and UNDEFINED; 2 for SHORT and SSHORT; 4 for
        /// LONG, SLONG and FLOAT; 8 otherwise. A value is stored inside its entry when count times
        /// size is at most 4.
        /// </summary>
        TIFF_BYTE = 1,
        TIFF_ASCII = 2,
        TIFF_SHORT = 3,
        TIFF_LONG = 4,
        TIFF_RATIONAL = 5,
        TIFF_SBYTE = 6,
        TIFF_UNDEFINED = 7,
        TIFF_SSHORT = 8,
        TIFF_SLONG = 9,
        TIFF_SRATIONAL = 10,
        TIFF_FLOAT = 11,
        TIFF_DOUBLE = 12
    }

    /// <summary>
    /// TIFF 6.0 compression codes.
    /// </summary>
    public enum CompressionType : uint
    {
        Group4_FAX = 4
    }
}
