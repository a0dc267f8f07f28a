/*
 * Reads a TIFF file into memory, parses its chain of pages with their tag entries and strip data,
 * checks each page against a fixed set of tag rules, and can write the pages out as a new TIFF
 * that meets those rules. Open loads the bytes, CheckTiff records the byte order in flags, and
 * ReadPages follows the IFD chain through ReadPage and ReadStrips to fill the pages list. Every
 * later call works from pages and flags alone. IsCaddy reports rule violations per page, and
 * CanObtainCaddy screens for the few problems ToCaddy cannot correct. ToCaddy then adds missing
 * tags, forces the others to their required values and writes the file. The TiffUInt16,
 * TiffUInt32, TiffObject and TiffBytes readers go through the memory stream and are only reached
 * during Open, while the Write helpers take the output stream and use the same byte order.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace Tiff2RalletecTiff
{
    /// <summary>
    /// Holds one parsed TIFF: the byte order, the raw bytes while open, and the list of pages.
    /// Dispose releases the stream and byte array but leaves pages and flags, so ToCaddy and
    /// IsCaddy can still run afterwards.
    /// </summary>
    public class TiffFile: IDisposable
    {
        /// <summary>
        /// Stream over fileBytes, created by Open and closed before Open returns. It stays non-null
        /// afterwards, so a second Open on the same instance returns false until Dispose or Close
        /// sets it back to null.
        /// </summary>
        public MemoryStream tiffFile = null;

        /// <summary>
        /// The two byte-order bytes from the header, 'II' or 'MM', set by CheckTiff. Every reader
        /// and writer below takes its byte order from flags[0], and ToCaddy copies both bytes into
        /// the output header, so the written file keeps the source byte order.
        /// </summary>
        private byte[] flags = new byte[2];
        /// <summary>
        /// Whole input file as read by Open; CheckTiff reads the byte-order bytes from this array
        /// rather than from the stream.
        /// </summary>
        private byte[] fileBytes = null;
        /// <summary>
        /// Pages in the order their IFDs appear in the chain; ReadPages fills it and ToCaddy writes
        /// the pages in the same order.
        /// </summary>
        private List<TiffPage> pages = new List<TiffPage>();

        /// <summary>
        /// True when the two dimensions fall within ±5 of either 3508 × 2480 or 3300 × 2550, in
        /// either order. For example, 3510 × 2478 passes the first test and 2480 × 3508 the second.
        /// 3300 × 2480 fails all four, because 2480 lies outside 2545..2555.
        /// </summary>
        public bool IsA4Letter(uint v1, uint v2)
        {
            if (v1 >= 3503 && v1 <= 3513 && v2 >= 2475 && v2 <= 2485)
                return true;

            if (v2 >= 3503 && v2 <= 3513 && v1 >= 2475 && v1 <= 2485)
                return true;

            if (v1 >= 3295 && v1 <= 3305 && v2 >= 2545 && v2 <= 2555)
                return true;

            if (v2 >= 3295 && v2 <= 3305 && v1 >= 2545 && v1 <= 2555)
                return true;

            return false;
	    }

        /// <summary>
        /// Calls ProcessMultiStripG4 only for Group 4 pages, ignores its result and returns true
        /// for every page.
        /// </summary>
        private bool ProcessMultiStrip(TiffPage page)
        {
            if (page.Compression == (uint)CompressionType.Group4_FAX)
            {
                ProcessMultiStripG4(page);
            }

            return true;
        }

        /// <summary>
        /// Returns false for any compression other than Group 4 and true otherwise; nothing else on
        /// the page is read.
        /// </summary>
        private bool ProcessMultiStripG4(TiffPage page)
        {
            if (page.Compression != (uint)CompressionType.Group4_FAX)
                return false;

            return true;
        }

        /// <summary>
        /// Quick test for whether ToCaddy can produce a compliant file. It only rejects a page in
        /// several strips, the page size, a compression above 4, or T4Options with bits above bit 0
        /// set. All other tags are corrected later when writing.
        /// </summary>
        public bool CanObtainCaddy()
        {
            // Pages are scanned in order, and the method returns false at the first blocking
            // entry, so pages after a failing one are not examined.
            foreach (TiffPage page in pages)
            {
                foreach (TiffEntry entry in page.entries)
                {
                    // Tags in TiffUtils.invalid_tags are not blockers here, because ToCaddy leaves
                    // them out of the written IFD.
                    if (TiffUtils.invalid_tags.Contains(entry.tag))
                        continue;

                    // The value field is read as a 32-bit number; the tests below use it only for
                    // ImageLength and Compression.
                    uint v = 0;
                    entry.valOffset.ValUInt32(ref v);

                    // A multi-strip page is rejected, because ToCaddy leaves its strip offsets and
                    // image data out of the written file.
                    if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS && entry.count > 1)
                    {
                        return false;
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_IMAGELENGTH)
                    {
                        // Precondition: a page with ImageLength also carries ImageWidth, since
                        // entry_width is used without a null test.
                        TiffEntry entry_width = page.Entry(TiffConstants.TIFFTAG_IMAGEWIDTH);
                        uint v_width = 0;
                        entry_width.valOffset.ValUInt32(ref v_width);

                        // Length goes first and width second; IsA4Letter accepts either
                        // orientation, so the order does not change the result.
                        if (!IsA4Letter(v, v_width))
                        {
                            return false;
                        }
                    }

                    if (entry.tag == TiffConstants.TIFFTAG_COMPRESSION)
                    {
                        // Compression values above 4 are refused because ToCaddy only sets option
                        // tags for 2, 3 and 4. Values 1 and below pass this check.
                        if (v > 4)
                        {
                            return false;
                        }

                        // For compression 3, only a T4Options value of 0 or 1 is allowed. A
                        // missing T4Options entry leaves option at 0 and passes, and ToCaddy later
                        // sets the value to 1. Compression 4 gets no T6Options test here, since
                        // ToCaddy overwrites that value.
                        if (v == 3)
                        {
                            // comprobar que el tag 292 (T4Options) no tiene al bit 1 a true
                            TiffEntry ent = page.Entry(292);

                            uint option = 0;
                            if (ent != null)
                                ent.valOffset.ValUInt32(ref option);
                            if (option > 1)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Brings every page in place into the required form and writes all pages to savePath as a
        /// new TIFF. Returns false if CanObtainCaddy rejects the file or if any exception occurs
        /// while writing. The pages list itself is changed: tags are appended and counts and values
        /// are overwritten, so later calls on this instance see the changed entries.
        /// </summary>
        public bool ToCaddy(string savePath)
        {
	        if ( ! CanObtainCaddy() )
	        {
		        return false;
	        }

            // An existing output file is removed first and a failed delete is ignored. File.Create
            // below truncates an existing file anyway, and if it throws, the method returns false.
            if (File.Exists(savePath) == true)
            {
                try
                {
                    File.Delete(savePath);
                }
                catch(Exception e)
                {
                }
            }

            // First pass: for each page, find which required tags are absent and build new entries
            // for them, without touching the output file.
            foreach (TiffPage page in pages)
	        {
                // Starts with all seventeen tags the output needs. Each one found on the page is
                // removed, so what remains lists the absent ones. Removing a tag that is already
                // gone, for example a duplicate entry, does nothing.
                List<ushort> notExistingTags = new List<ushort>();
                notExistingTags.Add(TiffConstants.TIFFTAG_SAMPLESPERPIXEL); // SamplesPerPixel
		        notExistingTags.Add(TiffConstants.TIFFTAG_BITSPERSAMPLE); // BitsPerSample
		        notExistingTags.Add(TiffConstants.TIFFTAG_PHOTOMETRIC); // PhotometricInterpretation
                notExistingTags.Add(TiffConstants.TIFFTAG_STRIPBYTECOUNTS); // StripByteCounts
                notExistingTags.Add(TiffConstants.TIFFTAG_STRIPOFFSETS); // StripOffsets
		        notExistingTags.Add(TiffConstants.TIFFTAG_ROWSPERSTRIP); // RowsPerStrip
		        notExistingTags.Add(254); // NewSubfileType
		        notExistingTags.Add(TiffConstants.TIFFTAG_COMPRESSION); // Compression
                notExistingTags.Add(292); // T4Options
		        notExistingTags.Add(293); // T6Options
		        notExistingTags.Add(TiffConstants.TIFFTAG_RESOLUTIONUNIT); // ResolutionUnit
		        notExistingTags.Add(TiffConstants.TIFFTAG_XRESOLUTION); // XResolution
                notExistingTags.Add(TiffConstants.TIFFTAG_YRESOLUTION); // YResolution
		        notExistingTags.Add(TiffConstants.TIFFTAG_IMAGELENGTH); // ImageLength
		        notExistingTags.Add(TiffConstants.TIFFTAG_IMAGEWIDTH); // ImageWidth
                notExistingTags.Add(TiffConstants.TIFFTAG_ORIENTATION); // Orientation
		        notExistingTags.Add(TiffConstants.TIFFTAG_FILLORDER); // FillOrder

                // New entries are collected here and appended only after the scan, because adding
                // to page.entries while the foreach runs over it would throw.
                List<TiffEntry> toInsert = new List<TiffEntry>();
		        foreach (TiffEntry entry in page.entries)
		        {
                    uint v = 0;
			        // The value is only used by the Compression branch below.
			        entry.valOffset.ValUInt32( ref v );

                    if ( entry.tag == TiffConstants.TIFFTAG_SAMPLESPERPIXEL)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_SAMPLESPERPIXEL);
                    }
                    else if ( entry.tag == TiffConstants.TIFFTAG_BITSPERSAMPLE)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_BITSPERSAMPLE);
                    }
                    else if ( entry.tag == TiffConstants.TIFFTAG_PHOTOMETRIC)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_PHOTOMETRIC);
                    }
                    else if ( entry.tag == TiffConstants.TIFFTAG_STRIPBYTECOUNTS)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_STRIPBYTECOUNTS);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_STRIPOFFSETS);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_ROWSPERSTRIP)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_ROWSPERSTRIP);
                    }
                    else if (entry.tag == 254)
                    {
                        notExistingTags.Remove(254);
                    }
                    else if (entry.tag == 292)
                    {
                        notExistingTags.Remove(292);
                    }
                    else if (entry.tag == 293)
                    {
                        notExistingTags.Remove(293);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_RESOLUTIONUNIT)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_RESOLUTIONUNIT);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_XRESOLUTION)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_XRESOLUTION);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_YRESOLUTION)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_YRESOLUTION);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_IMAGELENGTH)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_IMAGELENGTH);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_IMAGEWIDTH)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_IMAGEWIDTH);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_ORIENTATION)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_ORIENTATION);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_FILLORDER)
                    {
                        notExistingTags.Remove(TiffConstants.TIFFTAG_FILLORDER);
                    }
                    else if (entry.tag == TiffConstants.TIFFTAG_COMPRESSION)
			        {
				        // Compression 4 needs a T6Options entry. If the page has none, one is
				        // queued as a single LONG (type 4) holding 0.
				        if ( v == TiffConstants.COMPRESSION_CCITTFAX4 )
				        {
                            TiffEntry t6OptionsEntry = page.Entry(293);
					        if ( t6OptionsEntry == null)
					        {
                                TiffEntry newEntry = new TiffEntry();
                                newEntry.tag = 293;
                                newEntry.count = 1;
                                newEntry.type = 4;
                                newEntry.valOffset.val = 0u;
                                toInsert.Add(newEntry);
					        }
				        }
                        else if ( v == 3 )
                        {
                            // For compression 3, a missing T4Options is queued as a single LONG
                            // holding 1. The next branch does the same for compression 2 with 0.
                            TiffEntry t4OptionsEntry = page.Entry(292);
                            if ( t4OptionsEntry == null)
                            {
                                TiffEntry newEntry = new TiffEntry();
                                newEntry.tag = 292;
                                newEntry.count = 1;
                                newEntry.type = 4;
                                newEntry.valOffset.val = 1u;
                                toInsert.Add(newEntry);
                            }
                        }
                        else if ( v == 2 )
                        {
                            TiffEntry t4OptionsEntry = page.Entry(292);
                            if ( t4OptionsEntry == null)
                            {
                                TiffEntry newEntry = new TiffEntry();
                                newEntry.tag = 292;
                                newEntry.count = 1;
                                newEntry.type = 4;
                                newEntry.valOffset.val = 0u;
                                toInsert.Add(newEntry);
                            }
                        }

                        // Compression, T4Options and T6Options are all struck off and marked
                        // present in the needed-tag set whatever the compression value. As a
                        // result, an option tag that does not apply, such as T4Options on a Group
                        // 4 page or either option on compression 1, is never inserted by the loop
                        // below.
                        notExistingTags.Remove(TiffConstants.TIFFTAG_COMPRESSION);
                        caddyRequirement req = page.neededTags.GetTag(TiffConstants.TIFFTAG_COMPRESSION);
                        if(req != null)req.existInPage = true;

                        notExistingTags.Remove(293);
                        req = page.neededTags.GetTag(293);
                        if (req != null) req.existInPage = true;

                        notExistingTags.Remove(292);
                        req = page.neededTags.GetTag(292);
                        if (req != null) req.existInPage = true;
			        }
                }

                // add missing tags to the page
                foreach(ushort tag in notExistingTags)
                {
                    // Only tags that have a requirement in the page's needed-tag set are added,
                    // built from that requirement's count, type and value. The requirement is then
                    // marked present.
                    caddyRequirement req = page.neededTags.GetTag(tag);
                    if (req != null)
                    {
                        TiffEntry entry = new TiffEntry();
                        entry.tag = tag;
                        entry.count = req.count;
                        entry.type = req.type;
                        entry.valOffset.val = req.value;

                        req.existInPage = true;
                        toInsert.Add(entry);
                    }
                }

                //add entry to page file
		        if ( toInsert.Count > 0 )
		        {
			        // Inserted entries go after the existing ones, so they are written last in the
			        // page's IFD.
			        foreach ( TiffEntry entry in toInsert )
			        {
				        page.entries.Add( entry );
			        }
		        }

	        }

            // Second pass: write the file. Each page is laid out as the entry count, the 12-byte
            // entries, the 4-byte next-IFD field, and then the out-of-line values and strip data.
            // The next page's IFD starts where the previous page's data ended.
            FileStream writer = null;
            long pos;

            try
            {
                writer = File.Create(savePath);
                // The header copies the source byte-order bytes and then writes 42 in that byte
                // order at offset 2.
                writer.Write(flags, 0, 2);
                WriteUint16(ref writer, 2, 42);

                // The first IFD goes right after the 8-byte header plus the creator string written
                // at offset 8. With a 20-character creator it starts at 4 + 4 + 20 = 28.
                uint seek_offset = (uint)writer.Position + 4 + (uint)TiffUtils.creator.Length;

                WriteUint32(ref writer, 4, seek_offset);
                // The creator text fills the bytes from offset 8 up to the first IFD.
                WriteString(ref writer, (int)writer.Position, TiffUtils.creator);

                // Position of the previous page's next-IFD field and the offset it must hold. Both
                // stay 0 until the first page is written, so nothing is patched before the first
                // page.
                uint seekpageoffset = 0;
                uint seekpageoffsetvalue = 0;

                foreach (TiffPage page in pages)
                {
                    // From the second page on, the previous page's next-IFD field, written as 0,
                    // is overwritten with the end of that page's data. The stream then returns
                    // there, so this page's IFD starts at that same offset.
                    if (seekpageoffset > 0 && seekpageoffsetvalue > 0)
                    {
                        pos = writer.Position;
                        WriteUint32(ref writer,(int) seekpageoffset, seekpageoffsetvalue);
                        writer.Seek(pos, SeekOrigin.Begin);
                        seek_offset = (uint) pos;
                    }

                    page.GetNumWriteEntries();
                    // This count must match the number of 12-byte entries the loop below actually
                    // writes, since the next-IFD position and all data offsets are computed from
                    // it.
                    ushort pgnumentries = page.GetNumWriteEntries();
                    // The next-IFD field follows the 2-byte count and the entries, and data begins
                    // 4 bytes after it. With the IFD at 28 and 10 entries, the field is at 28 + 2
                    // + 120 = 150 and data starts at 154.
                    seekpageoffset = seek_offset + (uint)pgnumentries * 12 + 2;
                    uint seekdataoffset = seekpageoffset + 4;

                    // Writing at seek_offset also moves the stream there, which places the entries
                    // directly behind the count.
                    WriteUint16(ref writer, (int)seek_offset, pgnumentries);

                    foreach (TiffEntry entry in page.entries)
                    {
                        // Invalid tags are left out of the written IFD.
                        if (TiffUtils.invalid_tags.Contains(entry.tag))
                            continue;
                        
                        uint v = 0;
                        entry.valOffset.ValUInt32(ref v);
                        // The blocks below force each single-value tag to count 1 and to the one
                        // value IsCaddy accepts. The value is stored as SHORT, or as LONG for
                        // NewSubfileType.
                        if (entry.tag == TiffConstants.TIFFTAG_SAMPLESPERPIXEL) // SamplesPerPixel
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            if (v != 1)
                            {
                                entry.type = TiffConstants.TIFF_SHORT;
                                entry.valOffset.val = (ushort)1;
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_BITSPERSAMPLE) // BitsPerSample
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }
                            if (v != 1)
                            {
                                entry.type = TiffConstants.TIFF_SHORT;
                                entry.valOffset.val = (ushort)1;
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_PHOTOMETRIC) // PhotometricInterpretation
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            // PhotometricInterpretation keeps 0 or 1; any other value becomes 0.
                            if (v != 0 && v != 1)
                            {
                                entry.valOffset.val = (ushort)0;
                                entry.type = TiffConstants.TIFF_SHORT;
                            }
                        }
                        if (entry.tag == 254) // NewSubfileType
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            if (v != 0)
                            {
                                entry.type = 4;
                                entry.valOffset.val = 0u;
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS && entry.count > 1) // not used this tag because the multistrip tag cant be processed
                        {
                            continue;
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_RESOLUTIONUNIT) // ResolutionUnit
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            // ResolutionUnit is forced to 2. No block here rewrites XResolution or
                            // YResolution, which are written with the values read from the source.
                            if (v != 2)
                            {
                                entry.type = TiffConstants.TIFF_SHORT;
                                entry.valOffset.val = (ushort)2;
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_COMPRESSION) // Compression
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            // The option entry is edited in place, so the change reaches the file
                            // only if that entry is written after Compression. That holds for an
                            // entry appended in the first pass, or for an IFD sorted by tag as
                            // TIFF requires.
                            if (v == TiffConstants.COMPRESSION_CCITTFAX4)
                            {
                                TiffEntry toeditEntry = page.Entry(293);
                                if (toeditEntry != null)
                                {
                                    if (toeditEntry.count > 1)
                                    {
                                        toeditEntry.count = 1;
                                    }

                                    uint option = 0;
                                    toeditEntry.valOffset.ValUInt32(ref option);
                                    if (option != 0)
                                    {
                                        toeditEntry.type = 4;
                                        toeditEntry.valOffset.val = 0u;
                                    }
                                }
                            }
                            else if (v == 3)
                            {
                                // For compression 3, T4Options is forced to LONG 1, and for
                                // compression 2 to LONG 0. The entry is used without a null test
                                // because the first pass added one when it was absent.
                                TiffEntry toeditEntry = page.Entry(292);
                                if (toeditEntry.count > 1)
                                {
                                    toeditEntry.count = 1;
                                }
                                uint option = 0;

                                toeditEntry.valOffset.ValUInt32(ref option);

                                if (option != 1)
                                {
                                    toeditEntry.type = 4;
                                    toeditEntry.valOffset.val = 1u;
                                }
                            }
                            else if (v == 2)
                            {
                                TiffEntry toeditEntry = page.Entry(292);
                                if (toeditEntry.count > 1)
                                {
                                    toeditEntry.count = 1;
                                }
                                uint option = 0;

                                toeditEntry.valOffset.ValUInt32(ref option);

                                if (option != 0)
                                {
                                    toeditEntry.type = 4;
                                    toeditEntry.valOffset.val = 0u;
                                }
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_ORIENTATION) // Orientation
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            // Orientation and FillOrder are each forced to 1.
                            if (v != 1)
                            {
                                entry.valOffset.val = (ushort)1;
                                entry.type = TiffConstants.TIFF_SHORT;
                            }
                        }
                        if (entry.tag == TiffConstants.TIFFTAG_FILLORDER) // FillOrder
                        {
                            if (entry.count > 1)
                            {
                                entry.count = 1;
                            }

                            if (v != 1)
                            {
                                entry.type = TiffConstants.TIFF_SHORT;
                                entry.valOffset.val = (ushort)1;
                            }
                        }

                        // Buffer for one 12-byte IFD entry, filled by WriteEntry; the entry is
                        // written only when WriteEntry succeeds.
                        byte[] value = new byte[12];
                        if (entry.count == 1)
                        {
                            // A single RATIONAL, or type 10 (SRATIONAL in the TIFF standard), does
                            // not fit the 4-byte field. It therefore points to seekdataoffset, and
                            // the data area advances by the length of its stored bytes.
                            if (entry.type == TiffConstants.TIFF_RATIONAL || entry.type == 10)
                            {
                                entry.writeOffset = seekdataoffset;
                                if (entry.WriteEntry(flags, entry.writeOffset, ref value))
                                {
                                    writer.Write(value, 0, 12);
                                    seekdataoffset += (uint)entry.multi_values.Length;
                                }
                            }
                            else if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS)//strip offset entry is duplicated
                            {
                                // A single-strip StripOffsets entry points into the data area,
                                // which is then reserved for the total length of all the page's
                                // strips. With one strip of 50000 bytes, the next out-of-line
                                // value goes at seekdataoffset + 50000.
                                entry.writeOffset = seekdataoffset;
                                for (int j = 0; j < page.strips.Count; j++)
                                {
                                    seekdataoffset += (uint)page.strips[j].Length;
                                }
                                if (entry.WriteEntry(flags, entry.writeOffset, ref value))
                                {
                                    writer.Write(value, 0, 12);
                                }
                            }
                            else
                            {
                                // Other single values fit in the entry's own field, so no data
                                // offset is given.
                                if (entry.WriteEntry(flags, 0, ref value))
                                {
                                    writer.Write(value, 0, 12);
                                }
                            }
                        }
                        else
                        {
                            // Any multi-value entry is placed out of line at seekdataoffset. Its
                            // writeOffset becomes non-zero, so the data loop below writes its
                            // multi_values there.
                            entry.writeOffset = seekdataoffset;
                            if (entry.WriteEntry(flags, entry.writeOffset, ref value))
                            {
                                writer.Write(value, 0, 12);
                                seekdataoffset += (uint)entry.multi_values.Length;
                            }
                        }
                        
                    }

                    // The next-IFD field follows the entries, written as 0. It stays 0 for the
                    // last page, which ends the chain, and is patched when another page follows;
                    // its position is recorded here for that patch.
                    seekpageoffset = (uint)writer.Position;
                    WriteUint32(ref writer, (int)writer.Position, 0);

                    // Out-of-line data is written at each offset reserved above. Entries with
                    // writeOffset 0 hold inline values and are skipped.
                    foreach (TiffEntry entry in page.entries)
                    {
                        if (entry.writeOffset == 0)
                            continue;

                        writer.Seek(entry.writeOffset, SeekOrigin.Begin);

                        // For the StripOffsets entry, the strips are written one after another,
                        // filling the space reserved when its offset was assigned.
                        if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS)
                        {
                            for (int j = 0; j < page.strips.Count; j++)
                            {
                                writer.Write(page.strips[j], 0, page.strips[j].Length);
                            }
                        }
                        else
                        {
                            writer.Write(entry.multi_values, 0, entry.multi_values.Length);
                        }
                    }

                    // The stream now sits at the end of the last block written, and that position
                    // becomes the next page's IFD offset.
                    seekpageoffsetvalue = (uint)writer.Position;
                }
                writer.Close();
                writer.Dispose();
            }
            catch (Exception ex)
            {
                // Any exception during writing disposes the stream and returns false; whatever was
                // written so far stays at savePath.
                if (writer != null)
                    writer.Dispose();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks every page against the fixed rule set. With a null list, it returns false at the
        /// first problem and true when none is found. With a list, it records every problem as a
        /// CaddyError tagged with a 1-based page number, and returns false if the list holds any
        /// error, including errors already in it when called.
        /// </summary>
        public bool IsCaddy(ref List<CaddyError> caddyErrors)
        {
            int num_page = 1;
            foreach (TiffPage page in pages)
            {
                // Count of required tags the page lacks, as tracked by its needed-tag set since
                // ReadPage. One missing-tag error is added per page, not one per tag.
                int missingCount = page.GetNumNeededMissing();
                if (missingCount > 0)
                {
                    if (caddyErrors == null)
                        return false;
                    CaddyError error = new CaddyError();
                    error.SetMissingError(num_page);
                    caddyErrors.Add(error);
                }

                foreach (TiffEntry entry in page.entries)
                {
                    // An invalid tag is reported and then not checked further.
                    if (TiffUtils.invalid_tags.Contains(entry.tag))
                    {
                        if (caddyErrors == null)
                            return false;
                        CaddyError error = new CaddyError();
                        error.SetTagError(num_page, entry.tag);
                        caddyErrors.Add(error);
                        continue;
                    }

                    // The value field read as a 32-bit number. Every check below uses it except
                    // the resolution checks, which decode their rational separately.
                    uint v = 0;
                    entry.valOffset.ValUInt32(ref v);
                    // Each rule reports a count above 1 and a wrong value as separate errors, so
                    // one entry can add two.
                    if (entry.tag == TiffConstants.TIFFTAG_SAMPLESPERPIXEL) // SamplesPerPixel
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)1);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_BITSPERSAMPLE) // BitsPerSample
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)1);
                            caddyErrors.Add(error);
                        }
                    }
                    // Expected-value text for error messages; it is reset for each entry because
                    // the Compression check overwrites it.
                    string expected = "0 or 1";
                    if (entry.tag == TiffConstants.TIFFTAG_PHOTOMETRIC) // PhotometricInterpretation
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        // Only 0 and 1 are accepted for PhotometricInterpretation.
                        if (v > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, v, expected);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == 254) // NewSubfileType
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 0)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)0);
                            caddyErrors.Add(error);
                        }
                    }

                    // A multi-strip page gets a count error on StripOffsets.
                    if (entry.tag == TiffConstants.TIFFTAG_STRIPOFFSETS && entry.count > 1)// not used this tag because the multistrip tag cant be processed
                    {
                        if (caddyErrors == null)
                            return false;
                        CaddyError error = new CaddyError();
                        error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                        caddyErrors.Add(error);
                    }

                    if (entry.tag == TiffConstants.TIFFTAG_RESOLUTIONUNIT) // ResolutionUnit
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 2)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)2);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_IMAGELENGTH) // ImageLength
                    {
                        // ImageLength and ImageWidth are checked together from the length entry,
                        // so the width entry gets no rule of its own. A count problem on either is
                        // reported under the ImageLength tag with ImageLength's count.
                        TiffEntry width_entry = page.Entry(TiffConstants.TIFFTAG_IMAGEWIDTH);
                        uint width = 0;
                        width_entry.valOffset.ValUInt32(ref width);

                        if (entry.count > 1 || width_entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        // Length is passed first; IsA4Letter accepts either orientation.
                        bool isA4 = IsA4Letter(v, width);
                        if (!isA4)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetDimError(num_page, v, width);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_XRESOLUTION) // XResolution
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        float result = 0;
                        // If the rational cannot be decoded, the method returns false at once,
                        // even when a list is given, and no error is recorded for it.
                        if (!entry.GetRational(ref result, flags))
                            return false;
                        // The decoded float is compared exactly with 300, so values such as 299.9
                        // or 300.5 are reported.
                        if (result != 300)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, result, 300);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_YRESOLUTION) // YResolution
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        float result = 0;
                        if (!entry.GetRational(ref result, flags))
                            return false;
                        if (result != 300)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, result, 300);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_COMPRESSION) // Compression
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        // Compression 1 passes. Values 2, 3 and 4 each require their option tag to
                        // hold a set value, and every other value is a value error.
                        expected = "1 or 2 or 3 or 4";
                        switch (v)
                        {
                            case 1:
                                break;
                            case TiffConstants.COMPRESSION_CCITTFAX4:
                                {
                                    // For compression 4, T6Options may be absent; if present, its
                                    // value must be 0.
                                    TiffEntry entry_options = page.Entry(293);
                                    if (entry_options == null)
                                        break;
                                    if (entry_options.count > 1)
                                    {
                                        if (caddyErrors == null)
                                            return false;
                                        CaddyError error = new CaddyError();
                                        error.SetCountError(num_page, entry_options.tag, (int)entry_options.count, 1);
                                        caddyErrors.Add(error);
                                    }
                                    uint v_options = 0;
                                    entry_options.valOffset.ValUInt32(ref v_options);
                                    if (v_options == 0)
                                        break;

                                    if (caddyErrors == null)
                                        return false;
                                    CaddyError error2 = new CaddyError();
                                    error2.SetValueError(num_page, entry_options.tag, (double)v_options, (double)0);
                                    caddyErrors.Add(error2);

                                    break;
                                }
                            case 3:
                                {
                                    // For compression 3, T4Options is required and must be 1. Its
                                    // absence is reported as a missing-tag error, which can come
                                    // on top of the page-level missing error above.
                                    TiffEntry entry_options = page.Entry(292);
                                    if (entry_options == null)
                                    {
                                        if (caddyErrors == null)
                                            return false;
                                        CaddyError error = new CaddyError();
                                        error.SetMissingError(num_page);
                                        caddyErrors.Add(error);
                                        break;
                                    }
                                    if (entry_options.count > 1)
                                    {
                                        if (caddyErrors == null)
                                            return false;
                                        CaddyError error = new CaddyError();
                                        error.SetCountError(num_page, entry_options.tag, (int)entry_options.count, 1);
                                        caddyErrors.Add(error);
                                    }
                                    uint v_options = 0;
                                    entry_options.valOffset.ValUInt32(ref v_options);
                                    if (v_options == 1)
                                        break;

                                    if (caddyErrors == null)
                                        return false;
                                    CaddyError error2 = new CaddyError();
                                    error2.SetValueError(num_page, entry_options.tag, (double)v_options, (double)1);
                                    caddyErrors.Add(error2);

                                    break;
                                }
                            case 2:
                                {
                                    // For compression 2, T4Options is required and must be 0.
                                    TiffEntry entry_options = page.Entry(292);
                                    if (entry_options == null)
                                    {
                                        if (caddyErrors == null)
                                            return false;
                                        CaddyError error = new CaddyError();
                                        error.SetMissingError(num_page);
                                        caddyErrors.Add(error);
                                        break;
                                    }
                                    if (entry_options.count > 1)
                                    {
                                        if (caddyErrors == null)
                                            return false;
                                        CaddyError error = new CaddyError();
                                        error.SetCountError(num_page, entry_options.tag, (int)entry_options.count, 1);
                                        caddyErrors.Add(error);
                                    }
                                    uint v_options = 0;
                                    entry_options.valOffset.ValUInt32(ref v_options);
                                    if (v_options == 0)
                                        break;

                                    if (caddyErrors == null)
                                        return false;
                                    CaddyError error2 = new CaddyError();
                                    error2.SetValueError(num_page, entry_options.tag, (double)v_options, (double)0);
                                    caddyErrors.Add(error2);

                                    break;
                                }
                            default:
                                {
                                    if (caddyErrors == null)
                                        return false;
                                    CaddyError error = new CaddyError();
                                    error.SetValueError(num_page, entry.tag, v, expected);
                                    caddyErrors.Add(error);
                                    break;
                                }
                        }
                    }

                    // Orientation and FillOrder must both be 1.
                    if (entry.tag == TiffConstants.TIFFTAG_ORIENTATION) // Orientation
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)1);
                            caddyErrors.Add(error);
                        }
                    }
                    if (entry.tag == TiffConstants.TIFFTAG_FILLORDER) // FillOrder
                    {
                        if (entry.count > 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetCountError(num_page, entry.tag, (int)entry.count, 1);
                            caddyErrors.Add(error);
                        }

                        if (v != 1)
                        {
                            if (caddyErrors == null)
                                return false;
                            CaddyError error = new CaddyError();
                            error.SetValueError(num_page, entry.tag, (double)v, (double)1);
                            caddyErrors.Add(error);
                        }
                    }
                }
                // Page numbers in errors start at 1 and follow the order of the pages list.
                num_page++;
            }

            // In null-list mode, reaching this point means no rule failed, since every failure
            // returned false earlier.
            if (caddyErrors == null)
                return true;

            if (caddyErrors.Count > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Loads the whole file into memory, validates the header and parses every page. Returns
        /// false if a file is already open or the file is missing, empty or not a TIFF. The memory
        /// stream is closed before returning, and only the parsed pages and fileBytes remain.
        /// </summary>
        public bool Open(string path)
        {
            // An instance opens only once; see the tiffFile field.
            if (tiffFile != null)
                return false;

            if (!File.Exists(path))
                return false;

            // The whole file is read at once. ReadAllBytes throws for an unreadable path rather
            // than returning false.
            fileBytes = File.ReadAllBytes(path);

            if (fileBytes == null)
                return false;

            if (fileBytes.Length <= 0)
                return false;

            // All parsing reads through this stream with the helper methods, which seek within it.
            tiffFile = new MemoryStream(fileBytes);

            // CheckTiff must run first, because it sets flags, and every reader needs flags for
            // byte order.
            if (!CheckTiff())
            {
                tiffFile.Close();
                tiffFile.Dispose();
                return false;
            }

            // Parse problems inside pages do not fail Open; whatever pages could be read are kept.
            ReadPages();

            tiffFile.Close();
            tiffFile.Dispose();

            return true;
        }

        /// <summary>
        /// Parses the IFD at firstIFD into a new page appended to pages, loads its strip data and
        /// returns the next IFD offset. Returns 0 when the entry count or the next pointer cannot
        /// be read.
        /// </summary>
        UInt32 ReadPage(UInt32 firstIFD)
        {
            UInt16 num_entries = 0;
            // A count that cannot be read gives 0, which ends the ReadPages walk without adding a
            // page.
            if (!TiffUInt16((int)firstIFD, ref num_entries))
                return 0;

            TiffPage page = new TiffPage();
            // The needed-tag set starts full, and each tag found is recorded with SetTag; that set
            // later drives the missing-tag counts.
            page.neededTags.FillNeeded();
            // Entries start 2 bytes after the count. Each is 12 bytes: tag, type, count, and then
            // a 4-byte value or offset.
            firstIFD += 2;

            int numIfd = 0;
            while (numIfd < num_entries)
            {
                // For an IFD at 8, the count is at 8, entry 0 at 10 and entry 1 at 22. After n
                // entries, firstIFD points at the next-IFD field at 10 + 12n.
                uint pos = firstIFD;
                TiffEntry ifd = new TiffEntry();
                if (TiffUInt16((int)pos, ref ifd.tag))
                {
                    if (TiffUInt16((int)pos + 2, ref ifd.type))
                    {
                        if (TiffUInt32((int)pos + 4, ref ifd.count))
                        {
                            bool isOffset = false;

                            // TiffObject decodes the 4-byte field and reports whether it is an
                            // offset. For an offset, the data is then read as a count-sized block
                            // into multi_values.
                            if (TiffObject((int)pos + 8, ifd.count, ifd.type, ref ifd.valOffset.val, ref isOffset))
                            {
                                uint offset = 0;
                                ifd.valOffset.ValUInt32(ref offset);
                                // An entry whose reads fail is dropped, but the loop still steps
                                // 12 bytes, so later entries stay aligned.
                                if (!isOffset || TiffBytes((int)offset, ref ifd.multi_values, ifd.count, ifd.type))
                                {
                                    page.neededTags.SetTag(ifd.tag);
                                    page.entries.Add(ifd);
                                }
                            }
                        }
                    }
                }
                numIfd++;
                firstIFD += 12;
            }

            // The page is added even if none of its entries could be read, and before ReadStrips,
            // whose result is ignored.
            pages.Add(page);

            ReadStrips(page);

            UInt32 nextIFD = 0;
            // A next pointer that cannot be read ends the chain the same way a 0 pointer does.
            if (!TiffUInt32((int)firstIFD, ref nextIFD))
                return 0;

            return nextIFD;
        }
        /// <summary>
        /// Loads each strip's image data into page.strips from StripOffsets and StripByteCounts.
        /// Returns false when there is no StripOffsets entry or when no strip could be read.
        /// </summary>
        private bool ReadStrips(TiffPage page)
        {
            TiffEntry e = page.Entry(TiffConstants.TIFFTAG_STRIPOFFSETS);
            if (e == null)
                return false;

            // A multi-strip entry whose offset block holds one byte or fewer cannot be decoded
            // into offsets.
            if (e.count > 1 && e.multi_values.Length <= 1)
                return false;

            // Precondition: a page with StripOffsets also has StripByteCounts, which both branches
            // below read without a null test.
            TiffEntry ec = page.Entry(TiffConstants.TIFFTAG_STRIPBYTECOUNTS);

            if (e.count > 1)
            {
                //OFFSETS------------------------------------
                ushort[] ofs = null;
                uint[] u32pos = null;
                ushort[] ofcs = null;
                uint[] u32poscount = null;

                // Offsets are widened to uint whether they are stored as SHORT or LONG. Any other
                // type leaves u32pos null, and the method returns false.
                if (e.type == (ushort)TIFF_Type.TIFF_SHORT)
                {
                    e.GetUInt16Values(ref ofs, flags);
                    if (ofs != null)
                    {
                        u32pos = new uint[ofs.Length];
                        for (int i = 0; i < ofs.Length; i++)
                        {
                            u32pos[i] = ofs[i];
                        }
                    }
                }
                else if (e.type == (ushort)TIFF_Type.TIFF_LONG)
                {
                    e.GetUInt32Values(ref u32pos, flags);
                }
                if (u32pos == null)
                    return false;
                if (u32pos.Length <= 0)
                    return false;

                //COUNTS-------------------------------------
                if (ec.type == (ushort)TIFF_Type.TIFF_SHORT)
                {
                    // Byte counts are widened to uint in the same way.
                    ec.GetUInt16Values(ref ofcs, flags);
                    if (ofcs != null)
                    {
                        u32poscount = new uint[ofcs.Length];
                        for (int i = 0; i < ofcs.Length; i++)
                        {
                            u32poscount[i] = ofcs[i];
                        }
                    }
                }
                else if (ec.type == (ushort)TIFF_Type.TIFF_LONG)
                {
                    ec.GetUInt32Values(ref u32poscount, flags);
                }
                if (u32poscount == null)
                    return false;
                if (u32poscount.Length <= 0)
                    return false;

                // Strips from an earlier read are discarded before refilling.
                page.strips.Clear();

                // Offset x pairs with byte count x, so the counts array must be at least as long
                // as the offsets. A strip whose read fails is skipped, which can leave fewer
                // strips than offsets.
                for (int x = 0; x < u32pos.Length; x++)
                {
                    uint pos = u32pos[x];
                    uint count = u32poscount[x];
                    byte[] data = null;
                    if (TiffBytes((int)pos, ref data, count, (ushort)TIFF_Type.TIFF_BYTE))
                    {
                        page.strips.Add(data);
                    }
                }
            }
            else
            {
                // Single strip: the offset and the byte count both sit in their entries' own value
                // fields.
                uint ofs = 0;
                e.valOffset.ValUInt32(ref ofs);

                uint count = 0;
                ec.valOffset.ValUInt32(ref count);

                byte[] bytes = null;
                if (TiffBytes((int)ofs, ref bytes, count, (ushort)TIFF_Type.TIFF_BYTE))
                {
                    page.strips.Add(bytes);
                }
            }

            // If every strip read failed, this returns false, but the page stays in pages with no
            // strips.
            if (page.strips.Count <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Walks the IFD chain from the header, one ReadPage per IFD, until a next pointer of 0.
        /// </summary>
        private void ReadPages()
        {
            pages.Clear();

            if (!CheckTiff())
                return;

            // The first-IFD offset is the 4-byte value at offset 4 of the header.
            UInt32 firstIFD = 0;
            if (!TiffUInt32(4, ref firstIFD))
                return;

            UInt32 nextIFD = 0;
            int num = 0;
            // Offsets already visited stop the walk, so a chain whose next pointer leads back to
            // an earlier IFD cannot repeat pages forever.
            HashSet<UInt32> visitedIFDs = new HashSet<UInt32>();
            do
            {
                if (!visitedIFDs.Add(firstIFD))
                    break;

                nextIFD = ReadPage(firstIFD);
                firstIFD = nextIFD;
                num++;

            } while (nextIFD > 0);
        }

        /// <summary>
        /// Clean up resources that are used by this class.
        /// </summary>
        public void Dispose()
        {
            // Releases the stream and byte buffer but keeps pages and flags, so a parsed file can
            // still be checked or written.
            if (tiffFile != null)
            {
                tiffFile.Close();
                tiffFile.Dispose();
                tiffFile = null;
            }
            fileBytes = null;
        }

        /// <summary>
        /// Closes the open file.
        /// </summary>
        public void Close()
        {
            // Does nothing when no stream is set; otherwise it behaves like Dispose.
            if (tiffFile == null)
            {
                return;
            }
            Dispose();
        }

        /// <summary>
        /// Reads count values of the given TIFF type at pos into bytes, allocating the array when
        /// it is null. The length is count times the type size (1, 2, 4 or 8), so 3 SHORTs read 6
        /// bytes, and unlisted types give 0 bytes. The bytes are copied raw, with no byte-order
        /// conversion.
        /// </summary>
        bool TiffBytes(int pos, ref byte[] bytes, UInt32 count, UInt16 type)
        {
            ulong byteLength = 0;

            if ((TIFF_Type)type == TIFF_Type.TIFF_BYTE || (TIFF_Type)type == TIFF_Type.TIFF_SBYTE || (TIFF_Type)type == TIFF_Type.TIFF_UNDEFINED || (TIFF_Type)type == TIFF_Type.TIFF_ASCII)
                byteLength = count;

            if ((TIFF_Type)type == TIFF_Type.TIFF_SHORT || (TIFF_Type)type == TIFF_Type.TIFF_SSHORT)
                byteLength = 2UL * count;

            if ((TIFF_Type)type == TIFF_Type.TIFF_LONG || (TIFF_Type)type == TIFF_Type.TIFF_SLONG || (TIFF_Type)type == TIFF_Type.TIFF_FLOAT)
                byteLength = 4UL * count;

            if ((TIFF_Type)type == TIFF_Type.TIFF_RATIONAL || (TIFF_Type)type == TIFF_Type.TIFF_SRATIONAL || (TIFF_Type)type == TIFF_Type.TIFF_DOUBLE)
                byteLength = 8UL * count;

            if (!tiffFile.CanRead)
                return false;

            // Bounds are computed in ulong, so pos plus length cannot overflow, and a block
            // running past the end of the stream is refused.
            if (pos < 0 || (ulong)pos + byteLength > (ulong)tiffFile.Length)
                return false;

            // A passed-in array is reused as it is and must hold at least byteLength bytes.
            if (bytes == null)
                bytes = new byte[byteLength];

            // The seek is skipped when the stream already sits at pos. A zero-length read exactly
            // at the end of the stream can fail here.
            if (tiffFile.Position != pos)
            {
                if (pos >= tiffFile.Length)
                    return false;

                tiffFile.Seek(pos, SeekOrigin.Begin);
            }

            // A short read returns false; any bytes already read stay in the array.
            if (tiffFile.Read(bytes, 0, (int)byteLength) < (long)byteLength)
                return false;
            
            return true;
        }

        /// <summary>
        /// Reads the 4-byte value field at pos in file byte order and either turns it into a value
        /// of the entry's type or keeps it as an offset. Single BYTE, SHORT, LONG, SBYTE,
        /// UNDEFINED, SSHORT, SLONG, FLOAT and DOUBLE values are taken inline. With a count above
        /// 1, and always for ASCII, RATIONAL and SRATIONAL, the field is treated as an offset.
        /// Unknown types leave val and isOffset as given and still return true.
        /// </summary>
        bool TiffObject(int pos, UInt32 count, UInt16 type, ref object val, ref bool isOffset)
        {
            uint value = 0;
            byte[] bytes = new byte[4];

            if (!tiffFile.CanRead)
                return false;

            if (tiffFile.Position != pos)
            {
                if (pos >= tiffFile.Length)
                    return false;

                tiffFile.Seek(pos, SeekOrigin.Begin);
            }

            if (tiffFile.Read(bytes, 0, 4) < 4)
                return false;

            // Bytes 2A 00 00 00 give 42 in 'II' order, while in 'MM' order the bytes 00 00 00 2A
            // give 42.
            if (flags[0] == 'I')
            {
                value = bytes[3];
                value = (value << 8) + bytes[2];
                value = (value << 8) + bytes[1];
                value = (value << 8) + bytes[0];
            }
            else if (flags[0] == 'M')
            {
                value = bytes[0];
                value = (value << 8) + bytes[1];
                value = (value << 8) + bytes[2];
                value = (value << 8) + bytes[3];

            }

            if ((TIFF_Type)type == TIFF_Type.TIFF_BYTE)
            {
                if (count == 1)
                {

                    // Single inline values are narrowed to their type with plain casts, which keep
                    // the low bits of the assembled number.
                    val = (byte)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }

            else if ((TIFF_Type)type == TIFF_Type.TIFF_ASCII || (TIFF_Type)type == TIFF_Type.TIFF_RATIONAL || (TIFF_Type)type == TIFF_Type.TIFF_SRATIONAL)
            {
                val = value;
                isOffset = true;
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_SHORT)
            {
                if (count == 1)
                {
                    // A big-endian SHORT fills the field's first two bytes, so its value is the
                    // high half.
                    val = (UInt16)(flags[0] == 'M' ? value >> 16 : value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_LONG)
            {
                if (count == 1)
                {

                    val = value;
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_SBYTE || (TIFF_Type)type == TIFF_Type.TIFF_UNDEFINED)
            {
                if (count == 1)
                {

                    val = (Char)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_SSHORT)
            {
                if (count == 1)
                {

                    val = (Int16)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_SLONG)
            {
                if (count == 1)
                {

                    val = (Int32)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_FLOAT)
            {
                if (count == 1)
                {

                    val = (float)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }
            else if ((TIFF_Type)type == TIFF_Type.TIFF_DOUBLE)
            {
                if (count == 1)
                {

                    val = (double)(value);
                    isOffset = false;
                }
                else
                {
                    val = value;
                    isOffset = true;
                }
            }

            return true;
        }
        /// <summary>
        /// Reads four bytes at pos in the file's byte order. A read past the end returns false and
        /// leaves val unchanged.
        /// </summary>
        bool TiffUInt32(int pos, ref UInt32 val)
        {
            byte[] bytes = new byte[4];

            if (!tiffFile.CanRead)
                return false;

            if (tiffFile.Position != pos)
            {
                if (pos >= tiffFile.Length)
                    return false;

                tiffFile.Seek(pos, SeekOrigin.Begin);
            }

            if (tiffFile.Read(bytes, 0, 4) < 4)
                return false;

            // Bytes 08 00 00 00 give 8 in 'II' order, while in 'MM' the same bytes give
            // 0x08000000.
            if (flags[0] == 'I')
            {
                val = bytes[3];
                val = (val << 8) + bytes[2];
                val = (val << 8) + bytes[1];
                val = (val << 8) + bytes[0];
            }
            else if (flags[0] == 'M')
            {
                val = bytes[0];
                val = (val << 8) + bytes[1];
                val = (val << 8) + bytes[2];
                val = (val << 8) + bytes[3];
            }
            return true;
        }

        /// <summary>
        /// Signed counterpart of TiffUInt16: the two bytes are combined in file order and cast to
        /// Int16, so FF FF gives -1.
        /// </summary>
        bool TiffInt16(int pos, ref Int16 val)
        {
            byte[] bytes = new byte[2];

            if (!tiffFile.CanRead)
                return false;

            if (tiffFile.Position != pos)
            {
                if (pos >= tiffFile.Length)
                    return false;

                tiffFile.Seek(pos, SeekOrigin.Begin);
            }

            if (tiffFile.Read(bytes, 0, 2) < 2)
                return false;

            if (flags[0] == 'I')
            {
                val = bytes[1];
                val = (Int16)((val << 8) + bytes[0]);
            }
            else if (flags[0] == 'M')
            {
                val = bytes[0];
                val = (Int16)((val << 8) + bytes[1]);
            }
            return true;
        }
        /// <summary>
        /// Reads two bytes at pos in file byte order; in 'II' order the bytes 2A 00 give 42.
        /// </summary>
        bool TiffUInt16(int pos, ref UInt16 val)
        {
            byte[] bytes = new byte[2];

            if (!tiffFile.CanRead)
                return false;

            if (tiffFile.Position != pos)
            {
                if (pos >= tiffFile.Length)
                    return false;

                tiffFile.Seek(pos, SeekOrigin.Begin);
            }

            if (tiffFile.Read(bytes, 0, 2) < 2)
                return false;

            if (flags[0] == 'I')
            {
                val = bytes[1];
                val = (UInt16)((val << 8) + bytes[0]);
            }
            else if (flags[0] == 'M')
            {
                val = bytes[0];
                val = (UInt16)((val << 8) + bytes[1]);
            }
            return true;
        }
        /// <summary>
        /// Writes val at pos in the file's byte order, seeking only when the stream is elsewhere.
        /// The stream is left just after the value, and ToCaddy relies on that position.
        /// </summary>
        void WriteUint16(ref FileStream fs, int pos, UInt16 val)
        {
            byte high = (byte)((val >> 8) & 0xFF);
            // The left-then-right shift inside int leaves val unchanged, so the mask alone keeps
            // the low byte. For 42 (0x002A), high is 0x00 and low is 0x2A, so 'II' writes 2A 00.
            byte low = (byte)((val << 8 >> 8) & 0xFF);

            if (fs.Position != pos)
            {
                fs.Seek(pos, SeekOrigin.Begin);
            }

            if (flags[0] == 'I')
            {
                fs.WriteByte(low);
                fs.WriteByte(high);
            }
            else if (flags[0] == 'M')
            {
                fs.WriteByte(high);
                fs.WriteByte(low);
            }

        }
        /// <summary>
        /// Writes each char as one byte at the stream's current position, keeping only the low byte
        /// of any char above 0xFF. The byte count therefore equals the string length, which
        /// ToCaddy's first-IFD offset depends on.
        /// </summary>
        void WriteString(ref FileStream fs, int pos, string val)
        {
            for(int i=0;i<val.Length;i++)
            {
                fs.WriteByte( (byte)val[i]);
            }
        }
        /// <summary>
        /// Splits val into bytes a (highest) through d (lowest) by shifting the uint left to drop
        /// the higher bytes and then right by 24. For 0xAABBCCDD this gives a = AA, b = BB, c = CC,
        /// d = DD; 'II' writes the lowest byte first and 'MM' the highest.
        /// </summary>
        void WriteUint32(ref FileStream fs, int pos, UInt32 val)
        {
            byte a = (byte)((val >> 8 >> 8 >> 8) & 0xFF);
            byte b = (byte)((val << 8 >> 8 >> 8 >> 8) & 0xFF);
            byte c = (byte)((val << 8 << 8 >> 8 >> 8 >> 8) & 0xFF);
            byte d = (byte)((val << 8 << 8 << 8 >> 8 >> 8 >> 8) & 0xFF);

            if (fs.Position != pos)
            {
                fs.Seek(pos, SeekOrigin.Begin);
            }


            if (flags[0] == 'I')
            {
                fs.WriteByte(d);
                fs.WriteByte(c);
                fs.WriteByte(b);
                fs.WriteByte(a);
            }
            else if (flags[0] == 'M')
            {
                fs.WriteByte(a);
                fs.WriteByte(b);
                fs.WriteByte(c);
                fs.WriteByte(d);
            }
        }

        /// <summary>
        /// Validates the 8-byte header: the first two bytes must be 'II' or 'MM' and are stored in
        /// flags, and the 16-bit value at offset 2 must be 42.
        /// </summary>
        bool CheckTiff()
        {
            if (fileBytes == null)
                return false;
            if (fileBytes.Length < 8)
                return false;

            // flags is set before the magic number is read, because TiffUInt16 takes its byte
            // order from it. A file starting 'IM' fails, since each half of the test needs both
            // bytes equal.
            flags[0] = fileBytes[0];
            flags[1] = fileBytes[1];

            if (flags[0] != 'I' || flags[1] != 'I')
            {
                if (flags[0] != 'M' || flags[1] != 'M')
                    return false;
            }

            UInt16 val = 0;
            // Reads through tiffFile, so the stream must already exist when this runs.
            if (!TiffUInt16(2, ref val))
                return false;

            if (val != 42)
                return false;

            return true;
        }
    }


}
