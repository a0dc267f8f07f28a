/*
 * Models the entries of a TIFF image directory and the helpers used to check and rewrite them.
 * TiffEntry keeps one 12-byte directory entry, decoding out-of-line values from multi_values and
 * encoding itself back by the byte order in flags[0], with TiffUtils splitting integers into
 * bytes. NeededTags holds the required tags, sorted by tag number, whose existInPage flags are set
 * as a page is read and then drive how TiffPage counts and inserts missing entries. TagValue boxes
 * an inline value and turns it into a uint, and CaddyError formats one validation message per page
 * and tag.
 */
using System;
using System.Collections.Generic;

namespace Tiff2RalletecTiff
{
    /// <summary>
    /// One directory entry: tag number, field type, value count and the inline value or offset in
    /// valOffset. multi_values holds the raw value bytes stored away from the entry, in the file's
    /// byte order, so the readers below must be given the same flags the file was read with.
    /// </summary>
    public class TiffEntry
    {
        public UInt16 tag;
        public UInt16 type;
        public UInt32 count;
        public TagValue valOffset = new TagValue(0);
        public bool necAndExist;
        public UInt32 writeOffset;
        public byte[] multi_values;
        /// <summary>
        /// Decodes multi_values as 16-bit values in pairs, low byte first when flags[0] is
        /// TIFF_INTEL and high byte first when TIFF_MOTOROLA; e.g. bytes 2C 01 give 300 for Intel
        /// and 11265 for Motorola. A passed-in array must hold at least Length/2 items, since only
        /// a null one is allocated here. Returns 0 for null or empty data or null flags, else the
        /// number of whole pairs.
        /// </summary>
        public int GetUInt16Values(ref UInt16[] values, byte[] flags)
        {

            if (multi_values == null)
                return 0;
            if (multi_values.Length == 0)
                return 0;
            if (flags == null) return 0;
            // An odd trailing byte is dropped: 5 bytes give num 2 and two values.
            int num = multi_values.Length / 2;
            if (values == null) values = new UInt16[num];
            int ind = 0;
            int cres = 0;
            while (ind < multi_values.Length)
            {
                if ((ind + 1) >= multi_values.Length) break;
                ushort res = 0;
                // With any other byte-order flag res stays 0, so every slot is filled with 0 and
                // num is still returned.
                if (flags[0] == TiffConstants.TIFF_INTEL)
                {
                    res = multi_values[ind + 1];
                    res = (ushort)((res << 8) + multi_values[ind]);
                }
                else if (flags[0] == TiffConstants.TIFF_MOTOROLA)
                {
                    res = multi_values[ind];
                    res = (ushort)((res << 8) + multi_values[ind + 1]);
                }
                values[cres] = res;
                ind += 2;
                cres++;
            }
            
            return num;
        }
        /// <summary>
        /// Works like GetUInt16Values on 4-byte groups: Intel reads bytes ind+3 down to ind as high
        /// to low, Motorola ind up to ind+3, so bytes 00 00 01 2C give 300 for Motorola. A
        /// caller-given array must hold Length/4 items.
        /// </summary>
        public int GetUInt32Values(ref UInt32[] values, byte[] flags)
        {
            if (multi_values == null)
                return 0;
            if (multi_values.Length == 0)
                return 0;
            if (flags == null) return 0;
            int num = multi_values.Length / 4;
            if (values == null) values = new UInt32[num];
            int ind = 0;
            int cres = 0;
            while (ind < multi_values.Length)
            {
                // Stops before a partial group, so 10 bytes give two values and the last two bytes
                // are ignored.
                if ((ind + 3) >= multi_values.Length) break;
                uint res = 0;
                if (flags[0] == TiffConstants.TIFF_INTEL)
                {
                    res = multi_values[ind + 3];
                    res = (res << 8) + multi_values[ind + 2];
                    res = (res << 8) + multi_values[ind + 1];
                    res = (res << 8) + multi_values[ind];
                }
                else if (flags[0] == TiffConstants.TIFF_MOTOROLA)
                {
                    res = multi_values[ind];
                    res = (res << 8) + multi_values[ind + 1];
                    res = (res << 8) + multi_values[ind + 2];
                    res = (res << 8) + multi_values[ind + 3];
                }
                values[cres] = res;
                ind += 4;
                cres++;
            }

            return num;
        }
        /// <summary>
        /// Non-ASCII bytes come out as '?' under Encoding.ASCII; a null multi_values gives an empty
        /// string.
        /// </summary>
        public string GetString()
        {
            if (multi_values == null)
                return "";
            // ASCII values end in a NUL, which is not part of the text.
            return System.Text.Encoding.ASCII.GetString(multi_values).TrimEnd('\0');
        }
        /// <summary>
        /// Overwrites a RATIONAL in place with newVal/1: numerator newVal in the first four bytes,
        /// denominator 1 in the next four, each in the byte order of flags[0]. Returns false and
        /// changes nothing for null or empty data, null flags, or a length whose Length/4 isn't 2
        /// (only 8 to 11 bytes pass). With an unknown byte-order flag it returns true without
        /// writing.
        /// </summary>
        public bool ModifyMultiValueRational(byte[] flags, int newVal)
        {
            if (multi_values == null)
                return false;
            if (multi_values.Length == 0)
                return false;
            if (flags == null) return false;
            int num = multi_values.Length / 4;
            if (num != 2)
                return false;
            // The denominator is fixed at 1, so only whole numbers can be written; its bytes come
            // out b4=1 and b5 to b7=0.
            int znam =1;
            // Each shift chain isolates one byte of newVal: b0 is the lowest byte, b3 the highest,
            // e.g. 300 gives b0=0x2C, b1=0x01.
            byte b0 = (byte) (((newVal << 8 << 8 << 8 ) >> 8) >> 8 >> 8);
            byte b1 = (byte) (((newVal << 8 << 8 ) >> 8) >> 8 >> 8);
            byte b2 = (byte) (((newVal  << 8 ) >> 8) >> 8 >> 8);
            byte b3 = (byte) ((newVal >> 8) >> 8 >> 8);            
            
            byte b4 = (byte)(((znam << 8 << 8 << 8) >> 8) >> 8 >> 8);
            byte b5 = (byte)(((znam << 8 << 8) >> 8) >> 8 >> 8);
            byte b6 = (byte)(((znam << 8 ) >> 8) >> 8 >> 8);
            byte b7 = (byte)((znam >> 8) >> 8 >> 8);

            // Intel stores the lowest byte first: 300 becomes 2C 01 00 00 followed by 01 00 00 00.
            if (flags[0] == TiffConstants.TIFF_INTEL)
            {
                multi_values[0] = b0;
                multi_values[1] = b1;
                multi_values[2] = b2;
                multi_values[3] = b3;
                multi_values[4] = b4;
                multi_values[5] = b5;
                multi_values[6] = b6;
                multi_values[7] = b7;                        
            }
            else if (flags[0] == TiffConstants.TIFF_MOTOROLA)
            {
                // Motorola reverses each 4-byte half: 300 becomes 00 00 01 2C followed by 00 00 00
                // 01.
                multi_values[0] = b3;
                multi_values[1] = b2;
                multi_values[2] = b1;
                multi_values[3] = b0;
                multi_values[4] = b7;
                multi_values[5] = b6;
                multi_values[6] = b5;
                multi_values[7] = b4;
            }
            return true;
        }
        /// <summary>
        /// Reads a RATIONAL from multi_values as numerator over denominator, each a 32-bit unsigned
        /// value in the byte order of flags[0], and stores the quotient in val. Returns false,
        /// leaving val unchanged, when data is missing, Length/4 isn't 2, flags is null or the
        /// denominator is 0; an unknown byte-order flag also ends there, since both parts stay 0.
        /// </summary>
        public bool GetRational(ref float val, byte[] flags)
        {
            if (multi_values == null)
                return false;
            if (multi_values.Length == 0)
                return false;
            if (flags == null) return false;
            int num = multi_values.Length / 4;
            if (num != 2)
                return false;
            
            // Int64 with casts to UInt32 keeps numerators at or above 2^31 positive instead of
            // letting them turn negative.
            Int64 chisl=0;
            Int64 znam=0;

            if (flags[0] == TiffConstants.TIFF_INTEL)
            {
                chisl = multi_values[3];
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[2]);
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[1]);
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[0]);

                znam = multi_values[7];
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[6]);
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[5]);
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[4]);        
            }
            else if (flags[0] == TiffConstants.TIFF_MOTOROLA)
            {
                chisl = multi_values[0];
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[1]);
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[2]);
                chisl = (UInt32)((chisl << 8) + (UInt32)multi_values[3]);

                znam = multi_values[4];
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[5]);
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[6]);
                znam = (UInt32)((znam << 8) + (UInt32)multi_values[7]);
                
            }
            if (znam == 0) return false; // can't divide by zero
            // The division is done in double, so the fraction is kept: 600/7 gives 85.71.
            val = (float)((double)chisl / znam);
            return true;
        }
        /// <summary>
        /// Encodes this entry as a 12-byte TIFF directory entry: tag and type in two bytes each,
        /// count in four, then four bytes holding either the inline value from valOffset (when
        /// offset is 0) or the given offset of data written elsewhere. A null or wrongly sized
        /// entryBytes is replaced by a new 12-byte array. flags must be non-null, since flags[0]
        /// picks the byte order; with neither known flag the array is left as it was.
        /// </summary>
        public bool WriteEntry(byte[] flags, UInt32 offset, ref byte[] entryBytes)
        {
            if (entryBytes == null || entryBytes.Length != 12)
            {
                entryBytes = new byte[12];
            }

            byte b0 = TiffUtils.LoByte(tag);
            byte b1 = TiffUtils.HiByte(tag);
            byte b2 = TiffUtils.LoByte(type);
            byte b3 = TiffUtils.HiByte(type);

            // b4 to b7 run from lowest to highest byte, as do b8 to b11 below; the Motorola branch
            // writes each group reversed.
            byte b4 = TiffUtils.LoHiByte(count, 0);
            byte b5 = TiffUtils.LoHiByte(count, 1);
            byte b6 = TiffUtils.LoHiByte(count, 2);
            byte b7 = TiffUtils.LoHiByte(count, 3);

            byte b8 = 0;
            byte b9 = 0;
            byte b10 = 0;
            byte b11 = 0;

            // An offset of 0 means the value sits in the entry, so it comes from valOffset.val
            // through the object overload of LoHiByte; a boxed type that overload does not match,
            // such as bool or Int64, gives four zero bytes.
            if (offset == 0)
            {
                b8 = TiffUtils.LoHiByte(valOffset.val, 0);
                b9 = TiffUtils.LoHiByte(valOffset.val, 1);
                b10 = TiffUtils.LoHiByte(valOffset.val, 2);
                b11 = TiffUtils.LoHiByte(valOffset.val, 3);
            }
            else
            {
                b8 = TiffUtils.LoHiByte(offset, 0);
                b9 = TiffUtils.LoHiByte(offset, 1);
                b10 = TiffUtils.LoHiByte(offset, 2);
                b11 = TiffUtils.LoHiByte(offset, 3);
            }
            // A big-endian SHORT value fills the field's first two bytes, high byte first.
            if (offset == 0 && type == TiffConstants.TIFF_SHORT && flags[0] == TiffConstants.TIFF_MOTOROLA)
            {
                // Traced for SHORT value 2: b8=2 moves to b10, and the Motorola write below emits
                // b11, b10, b9, b8 as 00 02 00 00.
                b11 = b9;
                b10 = b8;
                b9 = 0;
                b8 = 0;
            }
            // Intel order puts low bytes first, so tag 256 is written as 00 01.
            if (flags[0] == TiffConstants.TIFF_INTEL)
            {
                entryBytes[0] = b0;
                entryBytes[1] = b1;
                entryBytes[2] = b2;
                entryBytes[3] = b3;
                entryBytes[4] = b4;
                entryBytes[5] = b5;
                entryBytes[6] = b6;
                entryBytes[7] = b7;
                entryBytes[8] = b8;
                entryBytes[9] = b9;
                entryBytes[10] = b10;
                entryBytes[11] = b11;
            }
            else if (flags[0] == TiffConstants.TIFF_MOTOROLA)
            {
                // Motorola order puts high bytes first, so tag 256 is written as 01 00.
                entryBytes[0] = b1;
                entryBytes[1] = b0;
                entryBytes[2] = b3;
                entryBytes[3] = b2;
                entryBytes[4] = b7;
                entryBytes[5] = b6;
                entryBytes[6] = b5;
                entryBytes[7] = b4;
                entryBytes[8] = b11;
                entryBytes[9] = b10;
                entryBytes[10] = b9;
                entryBytes[11] = b8;
            }
            return true;
        }
    }
    /// <summary>
    /// One validation finding: page number, tag (0 when no single tag applies) and message; every
    /// Set method overwrites all three fields.
    /// </summary>
    public class CaddyError
    {
        public int page;
        public UInt16 tag;
        public string err;
        public void SetMissingError(int pg)
        {
            page = pg; tag = 0; err = "Some mandatory tags are missing";
        }
        /// <summary>
        /// Always records ImageWidth as the tag and prints l before w, so SetDimError(2, 3300,
        /// 2550) reads "Invalid dimensions for page: 3300x2550" plus the note on allowed sizes.
        /// </summary>
        public void SetDimError(int pg, uint l, uint w)
        {
            page = pg;
            tag = TiffConstants.TIFFTAG_IMAGEWIDTH;
            err = "Invalid dimensions for page: " + l.ToString() + "x" + w.ToString()+ "  (Only A4 and letter are allowed)";
        }
        public void SetTagError(int pg, UInt16 tag_)
        {
            page = pg; 
            tag = tag_; 
            err = "Invalid tag: "+tag.ToString()+" (Must be not used / it is not recomended)";
        }
        /// <summary>
        /// The three overloads differ only in how the value and the valid value print; the string
        /// one lets a list of allowed values be shown.
        /// </summary>
        public void SetValueError(int pg, UInt16 tag_, int val, int valid)
        {
            page = pg; tag = tag_; err = "Invalid value:" + val.ToString() + " (Valid value: " + valid.ToString() + ")";
        }
        public void SetValueError(int pg, UInt16 tag_, double  val, double valid)
        {
            page = pg; tag = tag_; err = "Invalid value:" + val.ToString() + " (Valid value: " + valid.ToString() + ")";
        }
        public void SetValueError(int pg, UInt16 tag_, UInt32 val, string valid)
        {
            page = pg; tag = tag_; err = "Invalid value:" + val.ToString() + " (Valid value(s): " + valid + ")";
        }
        public void SetCountError(int pg, UInt16 tag_, int num, int valid)
        {
            page = pg; tag = tag_; err = "Invalid count of values:" + num.ToString() + " (Valid value: " + valid.ToString() + ")";
        }
        /// <summary>
        /// Joins page, tag and message: after SetMissingError(4) it gives "4 - tag: 0 : Some
        /// mandatory tags are missing".
        /// </summary>
        public string GetFullError()
        {
            return (page.ToString()+" - tag: "+tag.ToString()+" : "+err);
        }
    }

    /// <summary>
    /// One required tag with its type, count, value and description. existInPage starts false and
    /// becomes true once the page is found to carry the tag or, in TiffPage.CompleteNeeded, once an
    /// entry has been queued for it. A count of 0 makes CompleteNeeded leave the added entry's
    /// count at its default.
    /// </summary>
    public class caddyRequirement
    {
        public UInt16 tag;
        public UInt16 type;
        public UInt32 count;
        public string description = "";
        public TagValue value;
        public bool existInPage;
    }
    public class NeededTags
    {
        /// <summary>
        /// Kept in ascending tag order by FillNeeded; TiffPage.GetPreviousNeeded stops at the first
        /// tag not below the one it is given and depends on that order.
        /// </summary>
        public List<caddyRequirement> needed_tags = new List<caddyRequirement>();
        /// <summary>
        /// Appends the 14 required tags with their types, counts and values, then sorts them by
        /// tag. It must run before any lookup, since the list starts empty, and each call appends
        /// another full set.
        /// </summary>
        public void FillNeeded()
        {
            caddyRequirement a_req = new caddyRequirement();
            a_req.tag = 254;
            a_req.type = 4; // LONG
            a_req.count = 1;
            a_req.description = "NewSubfileType";
            // TagValue picks its constructor by the argument's static type, so this stores a
            // UInt16, (short) arguments below store Int16 and a plain 300 stores Int32; ValUInt32
            // reads each of them.
            a_req.value = new TagValue((UInt16)0);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_IMAGEWIDTH;
            a_req.type = 4; // LONG
            a_req.count = 1;
            a_req.description = "ImageWidth";
            a_req.value = new TagValue((short)-1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_IMAGELENGTH;
			
            a_req.type = 4; // LONG
            a_req.count = 1;
            a_req.description = "ImageLength";
            a_req.value = new TagValue((short)-1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_BITSPERSAMPLE;
            a_req.type = TiffConstants.TIFF_SHORT;
            a_req.count = 1;
            a_req.description = "BitsPerSample";
            a_req.value = new TagValue((UInt16)1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_PHOTOMETRIC;
           
            a_req.type = TiffConstants.TIFF_SHORT;
            a_req.count = 1;
            a_req.description = "PhotometricInterpretation)";
            a_req.value = new TagValue((short)1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            
            a_req.tag = TiffConstants.TIFFTAG_STRIPOFFSETS;
            a_req.type = 4; // LONG
            // Count 0 here, as for StripByteCounts, so an entry added by CompleteNeeded keeps the
            // default count.
            a_req.count = 0;
            a_req.description = "StripOffsets";
            a_req.value = new TagValue(-1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_SAMPLESPERPIXEL;
            
            a_req.type = TiffConstants.TIFF_SHORT;
            a_req.count = 1;
            a_req.description = "SamplesPerPixel";
            a_req.value = new TagValue((UInt16)1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_ROWSPERSTRIP;
           
            a_req.type = 4; // LONG
            a_req.count = 1;
            a_req.description = "RowsPerStrip";
            a_req.value = new TagValue((short)-1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_STRIPBYTECOUNTS;
            
            a_req.type = 4; // LONG
            a_req.count = 0;
            a_req.description = "StripByteCounts";
            a_req.value = new TagValue((UInt16)1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_XRESOLUTION;
           
            // RATIONAL values take 8 bytes, the size GetRational and ModifyMultiValueRational
            // require of multi_values.
            a_req.type = TiffConstants.TIFF_RATIONAL;
            a_req.count = 1;
            a_req.description = "Xresolution";
            a_req.value = new TagValue(300);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_YRESOLUTION;
            a_req.type = TiffConstants.TIFF_RATIONAL;
            a_req.count = 1;
            a_req.description = "Yresolution";
            a_req.value = new TagValue(300);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_RESOLUTIONUNIT;
            a_req.type = TiffConstants.TIFF_SHORT;
            a_req.count = 1;
            a_req.description = "ResolutionUnit";
            a_req.value = new TagValue((short)2);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_ORIENTATION;
            a_req.type = TiffConstants.TIFF_SHORT;
            a_req.count = 1;
            a_req.description = "Orientation";
            a_req.value = new TagValue((UInt16)1);
            needed_tags.Add(a_req);
            a_req = new caddyRequirement();
            a_req.tag = TiffConstants.TIFFTAG_FILLORDER;
            a_req.type = TiffConstants.TIFF_SHORT; 
            a_req.count = 1;
            a_req.description = "FillOrder";
            a_req.value = new TagValue((UInt16)1);
            needed_tags.Add(a_req);
            // Orientation and FillOrder come last above, so the list is sorted into tag order.
            needed_tags.Sort((x, y) => x.tag.CompareTo(y.tag));

        }
        /// <summary>
        /// Returns the first requirement with this tag, or null when the tag is not in the list.
        /// </summary>
        public caddyRequirement GetTag(ushort atag)
        {
            foreach (caddyRequirement req1 in needed_tags)
            {
                if (req1.tag == atag)
                    return req1;
            }
            return null;
        }

        public bool IsNeeded(UInt16 atag)
        {
            foreach (caddyRequirement req1 in needed_tags)
            {
                if (req1.tag == atag)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the first requirement with this tag as present; tags not in the list are ignored,
        /// so it can be called for every tag found on a page.
        /// </summary>
        public void SetTag(UInt16 atag)
        {
            foreach (caddyRequirement req1 in needed_tags)
            {
                if (atag == req1.tag)
                {
                    req1.existInPage = true;
                    break;
                }
            }
            return;
        }
        /// <summary>
        /// Returns the count of required tags not yet seen.
        /// </summary>
        public UInt16 GetNumMissing()
        {
            // TiffPage.GetNumWriteEntries adds this count to the written entries, as each missing
            // tag will be written as well.
            UInt16 ret = 0;

            foreach (caddyRequirement req1 in needed_tags)
            {
                if (req1.existInPage == false)
                {
                    ret++;
                }
            }
            return ret;
        }
    } // class NeededTags

    /// <summary>
    /// Boxes one inline tag value as object; the constructor chosen fixes its runtime type, which
    /// ValUInt32 and TiffUtils.LoHiByte later dispatch on.
    /// </summary>
    public class TagValue
    {
        public object val;
        public TagValue(UInt16 value)
        {

            val = value;
        }
        public TagValue(UInt32 value)
        {
            val = value;
        }
        public TagValue(short value)
        {
            val = value;
        }
        public TagValue(Int32 value)
        {
            val = value;
        }
        public TagValue(bool value)
        {
            val = value;
        }
        /// <summary>
        /// Converts the boxed value to UInt32 by its TypeCode and returns true, or returns false
        /// with ui32Val unchanged for other types such as Double or String. val must be non-null,
        /// since GetType is called on it.
        /// </summary>
        public bool ValUInt32(ref UInt32 ui32Val)
        {
            TypeCode code = Type.GetTypeCode(val.GetType());
            // Booleans map to 1 for true and 0 for false.
            if (code == TypeCode.Boolean)
            {
                if (((bool)val) == true)
                {
                    ui32Val = 1;
                }
                else
                {
                    ui32Val = 0;
                }
                return true;
            }
            if (code == TypeCode.Byte)
            {
                ui32Val = (byte)val;
                return true;
            }
            if (code == TypeCode.Char)
            {
                ui32Val = (char)val;
                return true;
            }
            if (code == TypeCode.Int16)
            {
                // Negative signed values wrap in the default unchecked context: (short)-1 becomes
                // 4294967295.
                ui32Val = (UInt32)((Int16)val);
                return true;
            }
            if (code == TypeCode.Int32)
            {
                ui32Val = (UInt32)(Int32)val;
                return true;
            }
            if (code == TypeCode.Int64)
            {
                // 64-bit values keep only their low 32 bits: 4294967296 becomes 0.
                ui32Val = (UInt32)(Int64)val;
                return true;
            }
            if (code == TypeCode.SByte)
            {
                ui32Val = (UInt32)(SByte)val;
                return true;
            }
            if (code == TypeCode.UInt16)
            {
                ui32Val = (UInt16)val;
                return true;
            }
            if (code == TypeCode.UInt32)
            {
                ui32Val = (UInt32)val;
                return true;
            }
            if (code == TypeCode.UInt64)
            {
                ui32Val = (UInt32)((UInt64)val);
                return true;
            }

            return false;

        }
    }
    /// <summary>
    /// Static helpers for file-name numbering and for splitting integers into bytes, plus the tag
    /// list TiffPage leaves out of its written-entry count.
    /// </summary>
    public class TiffUtils
    {
        /// <summary>
        /// Cuts the extension, then returns the name up to and including its last underscore:
        /// "scan_12.tif" gives "scan_". With no underscore it returns an empty string, and a name
        /// without a dot makes Substring throw.
        /// </summary>
        public static string GetFileNameNoNumber(string fileName)
        {
            string pref = fileName;
            int ind = fileName.LastIndexOf(".");
            pref = pref.Substring(0, ind);
            // find '_' for sorting
            ind = pref.LastIndexOf("_");
            if (ind < 0)
                return "";

            pref = pref.Substring(0,ind+1);
            return pref;

        }
        /// <summary>
        /// Parses the digits between the last underscore and the extension: "scan_12.tif" gives 12.
        /// No underscore, zero or a negative number give 0, while text that isn't a number, as in
        /// "scan_.tif", makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static int GetFileNumber(string fileName)
        {
            string pref = fileName;
            int ind = fileName.LastIndexOf(".");
            pref = pref.Substring(0, ind);
            // find '_' for sorting
            ind = pref.LastIndexOf("_");
            if (ind < 0)
                return 0;

            pref = pref.Substring(ind+1);
            int ret = Convert.ToInt32(pref);

            if (ret <= 0)
                return 0;

            return ret;

        }
        /// <summary>
        /// Compares lengths, then each char in order, so the test is ordinal and case-sensitive;
        /// both strings must be non-null.
        /// </summary>
        public static bool AreEqualsStrings(string s1, string s2)
        {
            if (s1.Length != s2.Length) return false;
            for (int i = 0; i < s1.Length; i++)
            {
                if (s1[i] != s2[i])
                    return false;
            }
            return true;

        }
        /// <summary>
        /// Cuts the text at its last underscore, dropping everything after it including any
        /// extension: "doc_3.tif" gives "doc". Without an underscore the input comes back whole.
        /// </summary>
        public static string GetPossibleOrigPath(string fileIN)
        {
            string possibleOriginalName;
            int last_ind = fileIN.LastIndexOf("_");
            if (last_ind < 0)
                possibleOriginalName = fileIN;
            else
            {
                possibleOriginalName = fileIN.Substring(0, last_ind);
            }
            return possibleOriginalName;

        }

        /// <summary>
        /// True when fileIN, cut at its last underscore, equals origName exactly, e.g. "doc_3.tif"
        /// against "doc".
        /// </summary>
        public static bool IsOrigName(string fileIN, string origName)
        {
            string possibleOriginalName = GetPossibleOrigPath(fileIN);
            return AreEqualsStrings(possibleOriginalName, origName);

        }
        /// <summary>
        /// 0x1234 gives 0x34 here and 0x12 from HiByte.
        /// </summary>
        public static byte LoByte(UInt16 sin)
        {
            return (byte)(sin & 0xFF);
        }
        public static byte HiByte(UInt16 sin)
        {
            return (byte)(sin >> 8);
        }
        public static byte LoByte(Int16 sin)
        {
            return (byte)(sin & 0xFF);
        }
        /// <summary>
        /// For a negative Int16 the shift fills with sign bits, but the cast keeps the low 8, so
        /// (short)-2 gives 0xFF.
        /// </summary>
        public static byte HiByte(Int16 sin)
        {
            return (byte)(sin >> 8);
        }
        /// <summary>
        /// Returns byte number range of sin counting from the lowest: for 0x12345678, range 0 gives
        /// 0x78 and range 2 gives 0x34. The byte cast keeps only the low 8 bits of the masked
        /// value, and a range above 3 gives 0.
        /// </summary>
        public static byte LoHiByte(UInt32 sin, byte range)
        {
            if (range == 0)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 1)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 2)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 3)
                return (byte)(sin & 0xFFFF);
            return 0;
        }
        /// <summary>
        /// Same for Int32; arithmetic shifts carry the sign, yet each result is still the matching
        /// byte, so -1 gives 0xFF for every range up to 3.
        /// </summary>
        public static byte LoHiByte(Int32 sin, byte range)
        {
            if (range == 0)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 1)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 2)
                return (byte)(sin & 0xFFFF);
            sin = sin >> 8;
            if (range == 3)
                return (byte)(sin & 0xFFFF);
            return 0;
        }
        /// <summary>
        /// Dispatches on the runtime type name: a TagValue is unwrapped and its val handled again,
        /// UInt16 and Int16 yield bytes 0 and 1 only, UInt32 and Int32 go to the overloads above,
        /// and unmatched types such as Boolean or Int64 yield 0. WriteEntry uses it to write
        /// valOffset.val in whichever integer type TagValue holds.
        /// </summary>
        public static byte LoHiByte(object sin, byte range)
        {
            if (sin.GetType().Name == "TagValue")
            {
                TagValue obj = (TagValue)sin;
                return LoHiByte(obj.val, range);
            }
            if (sin.GetType().Name == "byte")
            {
                if (range == 0)
                    return (byte)sin;
                return 0;
            }
            if (sin.GetType().Name == "UInt16")
            {
                if (range == 0)
                    return LoByte((UInt16)sin);
                if (range == 1)
                    return HiByte((UInt16)sin);
                return 0;
            }
            if (sin.GetType().Name == "Int16")
            {
                if (range == 0)
                    return LoByte((Int16)sin);
                if (range == 1)
                    return HiByte((Int16)sin);
                return 0;
            }
            if (sin.GetType().Name == "UInt32")
            {
                return LoHiByte((UInt32)sin, range);
            }
            if (sin.GetType().Name == "Int32")
            {
                return LoHiByte((Int32)sin, range);
            }
            return 0;
        }
        public static string creator = "Created by eDocPrintPro http://www.vendor.example";

        /// <summary>
        /// TiffPage.GetNumWriteEntries skips entries with these tags when counting directory
        /// entries to write; Contains scans the list in order.
        /// </summary>
        public static List<UInt16> invalid_tags = new List<UInt16>()
        {
            TiffConstants.TIFFTAG_SUBFILETYPE,
            TiffConstants.TIFFTAG_MINSAMPLEVALUE,
            TiffConstants.TIFFTAG_MAXSAMPLEVALUE,
            TiffConstants.TIFFTAG_PLANARCONFIG,
            TiffConstants.TIFFTAG_FREEOFFSETS,
            TiffConstants.TIFFTAG_FREEBYTECOUNTS,
            TiffConstants.TIFFTAG_GRAYRESPONSEUNIT,
            TiffConstants.TIFFTAG_GRAYRESPONSECURVE,
            TiffConstants.TIFFTAG_COLORMAP,
            TiffConstants.TIFFTAG_EXTRASAMPLES,
            TiffConstants.TIFFTAG_ARTIST,
            TiffConstants.TIFFTAG_COPYRIGHT,
            TiffConstants.TIFFTAG_DATETIME,                        
            TiffConstants.TIFFTAG_HOSTCOMPUTER,                   
            TiffConstants.TIFFTAG_IMAGEDESCRIPTION,
            TiffConstants.TIFFTAG_MAKE,
            TiffConstants.TIFFTAG_MODEL,
            TiffConstants.TIFFTAG_SOFTWARE,
            TiffConstants.TIFFTAG_THRESHHOLDING,    
            TiffConstants.TIFFTAG_CELLWIDTH,  
            TiffConstants.TIFFTAG_CELLLENGTH,                     
            TiffConstants.TIFFTAG_DOCUMENTNAME,
            TiffConstants.TIFFTAG_PAGENAME,
            TiffConstants.TIFFTAG_PAGENUMBER
        };
    } // class TiffUtils

    /// <summary>
    /// Exception type carrying a message and an optional inner exception; the protected constructor
    /// rebuilds it from serialized data, as [Serializable] requires.
    /// </summary>
    [Serializable]
    public class ConvertTIFFToCADDYException : Exception
    {
        public ConvertTIFFToCADDYException()
        {
        }
        public ConvertTIFFToCADDYException(string message)
            : base(message)
        {
        }
        public ConvertTIFFToCADDYException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected
        ConvertTIFFToCADDYException(System.Runtime.Serialization.SerializationInfo info,
                                       System.Runtime.Serialization.StreamingContext context) :
            base(info, context)
        {
        }
    }
}
