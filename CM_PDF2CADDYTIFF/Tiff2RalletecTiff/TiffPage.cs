using System;
using System.Collections.Generic;


namespace Tiff2RalletecTiff
{
	/// <summary>
	/// A page's tag entries plus its strip data; entries are expected in ascending tag order, which
	/// CompleteNeeded relies on when inserting missing tags.
	/// </summary>
	public class TiffPage
	{
	// list of <TiffEntry>
	public List<TiffEntry> entries = new List<TiffEntry>();
	public List<byte[]> strips     = new List<byte[]>();
	public List<byte[]> singleStrip = new List<byte[]>();

	public NeededTags neededTags = new NeededTags();
	
	// get compression tag from tag list
	public uint  Compression
		{
			get
			{
				if(entries.Count==0)
					return 0;
				// Returns the first Compression entry's inline value; 0 when there is no entry or
				// its value cannot be read as an integer.
				foreach(TiffEntry a_entry in entries)
				{
					if(a_entry.tag == TiffConstants.TIFFTAG_COMPRESSION)
					{
						uint comp = 0;
						a_entry.valOffset.ValUInt32(ref comp);
						return comp;
					}
				}
				return 0;
					
			}
		}
	/// <summary>
	/// Returns the first required tag below atag that the page lacks, or an empty requirement with
	/// tag 0 when none is left; needed_tags must be sorted by tag for the early break to hold.
	/// </summary>
	public caddyRequirement GetPreviousNeeded(ushort atag)
	{
		foreach(caddyRequirement a_req in neededTags.needed_tags)
		{
			if(a_req.tag >= atag)
				break;
			if(a_req.existInPage ==false)
				return a_req;
		}
		return (new caddyRequirement());
	}
	public int CompleteNeeded()
	{
		int ret = 0;
		int i= 0;
		List<TiffEntry> new_el = new List<TiffEntry>();
		List<int> newPositions = new List<int>();
		foreach(TiffEntry a_entry in entries)
		{
			caddyRequirement a_req;
			// Loops until every missing required tag below this entry's tag is queued; each found
			// one is marked present so the next call moves on. The last entry also queues those
			// above its tag, to go after it.
			do
			{
				a_req = GetPreviousNeeded(i == entries.Count - 1 ? ushort.MaxValue : a_entry.tag);
				if(a_req.tag!= 0)
				{
					if(a_req.existInPage == false )
					{
						ret++;
						TiffEntry addEntry = new TiffEntry();
						addEntry.tag = a_req.tag;
                        addEntry.type = a_req.type;
						if(a_req.count != 0)
							addEntry.count = a_req.count;
						a_req.existInPage = true;
						new_el.Add(addEntry);
						newPositions.Add(a_req.tag < a_entry.tag ? i : i + 1);
						continue;
					}
					else
						continue;
				}
				break;
			}while(true);
			i++;
		}
		// newPositions holds positions in the original list, so each earlier insertion shifts later
		// targets by one; adding i keeps them right, e.g. inserts at 0 and 3 land at 0 and 4.
		for(i=0;i< new_el.Count;i++)
		{		
			entries.Insert(newPositions[i] + i,new_el[i]);
		}
		return ret;
	}
	public UInt16 GetNumNeededMissing()
	{
		return neededTags.GetNumMissing();
	}
	/// <summary>
	/// Count of entries that will be written: forbidden tags are skipped and required tags still
	/// missing are added.
	/// </summary>
	public UInt16 GetNumWriteEntries()
	{
		UInt16 ret = 0;
        foreach (TiffEntry a_entry in entries)
        {
            if (TiffUtils.invalid_tags.Contains(a_entry.tag) == false)
            {
                ret++;
            }
        }
		ret = (UInt16)( ret + GetNumNeededMissing());
		return ret;
	}
	
	public TiffEntry Entry(UInt16 tag)
		{
			TiffEntry r_entry = null;
			
			foreach(TiffEntry a_entry in entries)
			{
				if(a_entry.tag == tag)
				{
					r_entry = a_entry;
					break;
				}
			}
			return r_entry;
		}

		public bool ProcessMultiStrip()
		{

		if(Compression == TiffConstants.COMPRESSION_CCITTFAX4)
			{
				ProcessMultiStripG4();
			}
			return true;
		}
		private bool ProcessMultiStripG4()
		{		
			if(Compression != TiffConstants.COMPRESSION_CCITTFAX4)
				return false;
			for (int i = 0; i < strips.Count; i++)
			{				
			} // for
		
			return true;
		}
	}
}
