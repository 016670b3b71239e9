using System;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Drawing.Win32;

namespace BitmapExtractor
{
	/// <summary>
	/// Summary description for BitmapExtractorClass ( to avoid conflicts with VC Bitmap Class )
	/// </summary>
	public class BitmapExtractorClass
	{
		#region Constants
		private const uint IMAGE_UNKNOWN_SIGNATURE = 0x00000000;

		//DOS Portable Executable
		private const uint IMAGE_DOS_SIGNATURE    = 0x5A4D;  		// MZ)

		//OS/2 New Executable 
		private const uint IMAGE_OS2_SIGNATURE    = 0x454E;  		// NE

		//OS/2 Linear Executable 
		private const uint IMAGE_OS2_SIGNATURE_LE = 0x454C;  		// LE

		//Windows Linear Executable
		private const uint IMAGE_VXD_SIGNATURE    = 0x454C;  		// LE

		//NT Portable Executable
		private const uint IMAGE_NT_SIGNATURE     = 0x00004550;  	// PE00


		public static readonly string scBitmapLow		= "LOGO001";
		public static readonly string scBitmapHigh		= "LOGO002";
		private static readonly string[]	LowHigh			= new string [2] { scBitmapLow, scBitmapHigh };
		private static readonly string[]	HighLow			= new string [2] { scBitmapHigh, scBitmapLow };
		#endregion Constants

		#region Definitions
		private enum IMAGE_TYPE
		{
			Unknown,
			_16BIT,
			_32BIT,
		}
		#endregion Definitions

		#region Statics
		private static int? nColors = null;
		#endregion Statics

		#region Public Static Methods
		public static Bitmap GetBitmap (string filename, string sID)
		{
			string[] sIDs = { sID };

			return GetBitmap (filename, sIDs);
		}

		public static Bitmap GetBitmap (string filename, string[] sIDs)
		{
			BlobReader	rdr;
			IMAGE_TYPE 	type;

			using (FileStream fstr = new FileStream (filename, FileMode.Open, FileAccess.Read))
			{
				rdr = new BlobReader (fstr);
				type = read_xx_header (rdr);
				switch (type)
				{
					default:
					{
						break;
					}
					case IMAGE_TYPE._16BIT:
					{
						return GetTheBitmap16 (fstr, sIDs);
					}
					case IMAGE_TYPE._32BIT:
					{
						fstr.Dispose ();
						return GetTheBitmap32 (filename, sIDs);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Determine the current color configuration and return the search order appropriate to it
		/// </summary>
		/// <returns>the search order to use on this machine</returns>
		public static string[] GetBitmapSearchOrder ()
		{
			IntPtr hDC = IntPtr.Zero;

			try
			{
				// If not determined earlier, determine the current color config
				if (!nColors.HasValue)
				{
					hDC = Api.GetDC (IntPtr.Zero);
					nColors = Api.GetDeviceCaps (hDC, Api.DeviceCap.NUMCOLORS);
				}

				// Have a value now so check
				if (nColors.HasValue && (nColors.Value > 16 || nColors.Value == -1))
				{
					// Hi res - Use high res first
					return HighLow;
				}
			}
			catch
			{
				// Swallow
			}
			finally
			{
				if (hDC != IntPtr.Zero)
				{
					Api.ReleaseDC (IntPtr.Zero, hDC);
				}
			}

			// Lo res - Use low res first
			return LowHigh;
		}
		#endregion Public Static Methods

		#region Helper Method
		/// <summary>
		/// Retrieve the bitmap from a PE file (DLL,EXE,OCX,...)
		/// </summary>
		/// <param name="filename">path of PE file</param>
		/// <param name="sIDs">List of bitmap IDs to be tried</param>
		/// <returns>the bitmap retrieved</returns>
		internal static Bitmap GetTheBitmap32 (string filename, string[] sIDs)
		{
			IntPtr hDLL = IntPtr.Zero, hBmp = IntPtr.Zero;

			try
			{	
				// Load the file, make it an object file resource.
				hDLL = Api.LoadLibraryEx(filename, IntPtr.Zero, Api.LOAD_LIBRARY_AS_DATAFILE);
				if (hDLL != IntPtr.Zero)
				{
					foreach (string sID in sIDs)
					{
                        // See if a bitmap by this ID exists.
                        hBmp = Api.LoadBitmap(hDLL, sID);

                        // Special case for Excel 95. Bitmap resources were really icons. Get them as such.
                        if (sID == "LOGO006")
                        {
                            hBmp = Api.LoadIcon(hDLL, sID);

                            if (hBmp != IntPtr.Zero)
                            {
                                // Have an icon, convert to bitmap
                                return Icon.FromHandle(hBmp).ToBitmap();
                            }
                        }

						// Was there a valid handle to the bitmap?
						if (hBmp != IntPtr.Zero)
						{
							// Return a managed Bitmap object.
							return Image.FromHbitmap(hBmp);
						}
					}
				}
			}
			finally
			{				
				try
				{
					// Release the resources.
					if (hDLL != IntPtr.Zero)
					{
						Api.FreeLibrary(hDLL);
					}
					if (hBmp != IntPtr.Zero)
					{
						Api.DeleteObject(hBmp);
					}
				}
				catch
				{
					// Swallow
				}
			}

			return null;
		}

		/// <summary>
		/// Retrieve the bitmap from a 16-bit NE file (DLL,EXE,...)
		/// </summary>
		/// <param name="fstr">open stream of the NE file</param>
		/// <param name="sIDs">List of bitmap IDs to be tried</param>
		/// <returns>the bitmap retrieved</returns>
		internal static Bitmap GetTheBitmap16 (FileStream fstr, string[] sIDs)
		{
			int 		pwID = 0;
			BlobReader	rdr = new BlobReader (fstr);

			// Read the various structures
			rdr.BaseStream.Position = 0;
			IMAGE_DOS_HEADER DosHdr = new IMAGE_DOS_HEADER (rdr);

			rdr.BaseStream.Position = (long)DosHdr.e_lfanew;
			IMAGE_OS2_HEADER Os2Hdr = new IMAGE_OS2_HEADER (rdr);

			// Get space for the Resource rdr buffer and the Resource Directory.
			int hMem = Os2Hdr.ne_restab - Os2Hdr.ne_rsrctab;

			if (hMem > 8)		// RTYPE.Size + RINFO.Size
			{
                foreach (string sID in sIDs)
                {
                    pwID = 0;

                    // Position rdr to the beginning of the Directory
                    rdr.BaseStream.Position = DosHdr.e_lfanew + Os2Hdr.ne_rsrctab;
                
					byte[] pMem = rdr.ReadBytes(hMem);

					MemoryStream   memStr = new MemoryStream (pMem);
					BlobReader	   rdr2 = new BlobReader (memStr);

					// Save the shift count
					ushort nShift = rdr2.ReadUInt16();

					// Search thru the resource directory for the type
					// Stop when you reach the end or find the type.
					while (pwID == 0)
					{
						try
						{
							RTYPE rtype = new RTYPE (rdr2);
							if (rtype.wType == 0)
							{
								break;
							}
							// Read each RINFO into a buffer.  
							for (int wCalls = 0; wCalls < rtype.wCount; wCalls++)
							{
								RINFO rinfo = new RINFO (rdr2);
								// If found bitmaps - bitmaps are type 0x800f
								if ((rtype.wType & 0x7fff) == 15)
								{
									// Read the name strings
									rdr.BaseStream.Position = rinfo.wOffset << nShift;
									byte [] sbuf = rdr.ReadBytes(rinfo.wLength << nShift);

									MemoryStream str = new MemoryStream (sbuf);
									BlobReader   nam = new BlobReader (str);
									NameTable nsTab;
									do
									{
										nsTab = new NameTable (nam);

										// Compare to passed in string
										if (sID == nsTab.name)
										{
											pwID = nsTab.wID;
										}
									} while (nsTab.wLength > 0);
								}
							}
						}
						catch (Exception e)
						{
							Trace.WriteLine (e);
							break;
						}
					}

					// Search thru the resource directory again.  Check bitmaps
					// by ID.
					rdr2.BaseStream.Position = 0;
					nShift = rdr2.ReadUInt16();

					while (true)
					{
						try
						{
							RTYPE rtype = new RTYPE (rdr2);
							if (rtype.wType == 0)
							{
								break;
							}
							// Read each RINFO into a buffer.  
							for (int wCalls = 0; wCalls < rtype.wCount; wCalls++)
							{
								RINFO rinfo = new RINFO (rdr2);
								if ((rinfo.wID & 0x8000) == 0)
								{
									// Non-integer ID - Go to name string and compare
									rdr.BaseStream.Position = DosHdr.e_lfanew + Os2Hdr.ne_rsrctab + rinfo.wID;
									byte length = rdr.ReadByte();
									if (length > 0)
									{
										string name = rdr.ReadStringBytes (length);

										// Compare to passed in string
										if (sID == name)
										{
											pwID = rinfo.wID;
										}
									}
								}
								
								// Search for the bitmap new by integer ID or name
								if ((rtype.wType & 0x7fff) == 2 && rinfo.wID == pwID)
								{
									// Seek to the bitmap resource.  Read it into an array.
									rdr.BaseStream.Position = rinfo.wOffset << nShift;
									byte[] RawBuf = rdr.ReadBytes(rinfo.wLength << nShift);

									BITMAPINFO binfo = new BITMAPINFO(RawBuf);

									// Calculate the size of the color table
									uint dwNumClrs = binfo.biClrUsed;
									if (dwNumClrs == 0 && binfo.biBitCount <= 8)
									{
										dwNumClrs = 1u << binfo.biBitCount;
									}
									// Skip resources whose header describes more data than they hold
									if (!HasCompleteBits (binfo, dwNumClrs, RawBuf.Length))
									{
										continue;
									}
									int dwClrUsed = ((int)dwNumClrs - 1) * 4;

									// Find the start of the image bits (note that biSize
									// may be of the NT style or WIN style header.
									int dwImageStart = (44 + dwClrUsed);
		
									// Get a DC to build the bitmap.  Then "draw" each color
									// bitmapword to build the image 1 pixel at a time.

									IntPtr hDC = IntPtr.Zero, hBitmap = IntPtr.Zero;

									try
									{
										hDC = Api.GetDC(IntPtr.Zero);
										hBitmap = Api.CreateCompatibleBitmap(hDC, binfo.biWidth, binfo.biHeight);
										
										byte[] image = new byte[RawBuf.Length - dwImageStart];

										// Create a new array for the image without the table
										for (int i = dwImageStart; i < RawBuf.Length; i++)
										{
											// Copy the image to the new array
											image[i - dwImageStart] = RawBuf[i];
										}

										// Set the image
										Api.SetDIBits(hDC, hBitmap, 0, (uint)binfo.biHeight, ref image[0], RawBuf, 
											Api.DibColorTableType.DIB_RGB_COLORS);
										
										// Create the appropriate bitmap type and return
										using (Image img = Image.FromHbitmap (hBitmap))
										{
											return new Bitmap (img);
										}
									}
									finally
									{
										try
										{
											if (hDC != System.IntPtr.Zero)
											{
												Api.ReleaseDC (IntPtr.Zero, hDC);
											}
											if (hBitmap != IntPtr.Zero)
											{
												Api.DeleteObject(hBitmap);
											}
										}
										catch
										{
											// Swallow
										}
									}
								}
							}
						}
						catch (Exception e)
						{
							Trace.WriteLine (e);
							break;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Check that a DIB resource holds its color table and all image bits described by its header
		/// </summary>
		private static bool HasCompleteBits (BITMAPINFO binfo, uint dwNumClrs, int rawLength)
		{
			long clrTable = (long)dwNumClrs * 4;
			long imageStart = 40 + clrTable;
			if ((long)binfo.biSize + clrTable > rawLength || imageStart >= rawLength ||
				binfo.biWidth <= 0 || binfo.biHeight == 0)
			{
				return false;
			}

			long available = rawLength - imageStart;
			if (binfo.biCompression == 0 || binfo.biCompression == 3)	// BI_RGB, BI_BITFIELDS
			{
				if (binfo.biBitCount <= 0)
				{
					return false;
				}
				long stride = ((long)binfo.biWidth * binfo.biBitCount + 31) / 32 * 4;
				return stride * Math.Abs ((long)binfo.biHeight) <= available;
			}

			return binfo.biSizeImage <= available;
		}

		private static IMAGE_TYPE read_xx_header (BlobReader rdr)
		{
			// Does the file have a valid DOS header
			IMAGE_DOS_HEADER dosHdr = new IMAGE_DOS_HEADER (rdr);
			if (dosHdr.e_magic != IMAGE_DOS_SIGNATURE)
			{
				return IMAGE_TYPE.Unknown;
			}

			// Move file pointer to beginning of NE or LE header
			rdr.BaseStream.Position = dosHdr.e_lfanew;
			uint headerVersion = rdr.ReadUInt16();

			// Move file pointer back to the beginning of NE or LE header
			rdr.BaseStream.Position = dosHdr.e_lfanew;

			// Read the first WORD from the file.
			// If it contains the value IMAGE_OS2_SIGNATURE.
			if (headerVersion == IMAGE_OS2_SIGNATURE)
			{
				// Non-PE files (16bit)
				return IMAGE_TYPE._16BIT;
			}
			
			// PE files (32bit)
			if (headerVersion == IMAGE_NT_SIGNATURE)
			{
				return IMAGE_TYPE._32BIT;
			}
			else
			{
				return IMAGE_TYPE.Unknown;
			}
		}
		#endregion Helper Method

	}


	#region BlobReader Class Def
	/// <summary>
	/// -- byte or other blob file reader
	/// </summary>
	internal class BlobReader : BinaryReader
	{
		internal BlobReader (Stream s) : base (s)
		{
			// Nothing further
		}

		internal string ReadStringBytes (int count)
		{
			byte[] read = base.ReadBytes (count);
			return Encoding.Default.GetString (read);
		}

		internal string ReadStringwchars (int count)
		{
			byte[] read = base.ReadBytes (count * 2);
			UnicodeEncoding u = new UnicodeEncoding();
			return u.GetString (read);
		}

		internal string ReadStringChars ()
		{
			string s = "";			
			for (byte b = base.ReadByte(); b != 0x0; b = base.ReadByte())
			{
				if (b == 0x0)
				{
					break;
				}

				s += Convert.ToChar(b);
			}

			return s;
		}
	}
	#endregion BlobReader Class Def
	
	#region Resource Header Def
	/// <summary>
	/// RTYPE
	/// </summary>
	internal class RTYPE
	{
		internal const ushort Size = 8; // 2+2+4;

		internal ushort wType;
		internal ushort wCount;
		internal uint lReserved;

		internal RTYPE (BlobReader rdr)
		{
			wType = rdr.ReadUInt16();
			wCount = rdr.ReadUInt16();
			lReserved = rdr.ReadUInt32();
		}

		internal RTYPE (byte[] data, int offset)
		{
			MemoryStream str = new MemoryStream (data);
			BinaryReader rdr = new BinaryReader (str);
			rdr.BaseStream.Position = offset;

			wType = rdr.ReadUInt16();
			wCount = rdr.ReadUInt16();
			lReserved = rdr.ReadUInt32();
		}

		internal string ToString ()
		{
			return string.Format ("RTYPE({0}, {1}", wType.ToString ("X"), wCount.ToString ("X"));
		}
	}

	/// <summary>
	/// RINFO
	/// </summary>
	internal class RINFO
	{
		internal const ushort Size = 12; // 2+2+2+2+4;

		internal ushort wOffset;
		internal ushort wLength;
		internal ushort wFlags;
		internal ushort wID;
		internal uint lReserved;

		internal RINFO (BlobReader rdr)
		{
			wOffset = rdr.ReadUInt16();
			wLength = rdr.ReadUInt16();
			wFlags = rdr.ReadUInt16();
			wID = rdr.ReadUInt16();
			lReserved = rdr.ReadUInt32();
		}

		internal RINFO (byte[] data, int offset)
		{
			MemoryStream str = new MemoryStream (data);
			BinaryReader rdr = new BinaryReader (str);
			rdr.BaseStream.Position = offset;

			wOffset = rdr.ReadUInt16();
			wLength = rdr.ReadUInt16();
			wFlags = rdr.ReadUInt16();
			wID = rdr.ReadUInt16();
			lReserved = rdr.ReadUInt32();
		}

		internal string ToString ()
		{
			return string.Format ("RINFO({0}, {1}, {2}, {3}", 
				wOffset.ToString ("X"), wLength.ToString ("X"), wFlags.ToString ("X"), wID.ToString ("X"));
		}
	}

	/// <summary>
	/// NameTable
	/// </summary>
	internal class NameTable
	{
		internal ushort wLength;
		internal ushort wRes1;
		internal ushort wID;
		internal byte wRes2;
		internal string name;

		internal NameTable (BlobReader rdr)
		{
			long pos = rdr.BaseStream.Position;
			wLength = rdr.ReadUInt16();
			wRes1 = rdr.ReadUInt16();
			wID = rdr.ReadUInt16();
			wRes2 = rdr.ReadByte ();
			name = rdr.ReadStringChars();
			rdr.BaseStream.Position = pos + wLength;
		}

		internal NameTable (byte[] data, int offset)
		{
			MemoryStream str = new MemoryStream (data);
			BlobReader rdr = new BlobReader (str);
			rdr.BaseStream.Position = offset;

			long pos = rdr.BaseStream.Position;
			wLength = rdr.ReadUInt16();
			wRes1 = rdr.ReadUInt16();
			wID = rdr.ReadUInt16();
			wRes2 = rdr.ReadByte ();
			name = rdr.ReadStringChars();
			rdr.BaseStream.Position = pos + wLength;
		}
	}
	#endregion Resource Header Def

	#region Executable Header Def
	/// <summary>
	/// IMAGE_DOS_HEADER (MS-DOS)
	/// 
	/// Emulation File Header (EXE)
	/// 
	/// </summary>
	internal struct IMAGE_DOS_HEADER
	{
		// DOS .EXE header
		internal ushort	e_magic;			// Magic number										0x00

		internal ushort	e_cblp;			// Length of last page, in bytes						0x02

		internal ushort	e_cp;			// Pages in file										0x04

		internal ushort	e_crlc;			// Relocations											0x06

		internal ushort	e_cparhdr;		// Length of header paras								0x08
												
		internal ushort	e_minalloc;		// Minimum allocation									0x0A
												
		internal ushort	e_maxalloc;		// Maximum allocation									0x0C
												
		internal ushort	e_ss;			// Initial SS													0x0E
												
		internal ushort	e_sp;			// Initial SP													0x10
												
		internal ushort	e_csum;			// Checksum													0x12
												
		internal ushort	e_ip;			// Initial IP													0x14
												
		internal ushort	e_cs;			// Initial CS													0x16
												
		internal ushort	e_lfarlc;		// Reloc. table offset										0x18
												
		internal ushort	e_ovno;			// Overlay number											0x1A

		internal ushort[]	e_res1;			// Reserved words										0x1C

		internal ushort e_oemid;		// OEM identifier (for e_oeminfo)						0x24
												
		internal ushort e_oeminfo;		// OEM information; e_oemid specific					0x26

		internal ushort[]	e_res2;			// Reserved words										0x28

		internal int e_lfanew;			// File address of the Windows New Executable Header	0x3C

		internal IMAGE_DOS_HEADER (BlobReader rdr)
		{
			e_magic     = rdr.ReadUInt16();
			e_cblp      = rdr.ReadUInt16();
			e_cp        = rdr.ReadUInt16();
			e_crlc      = rdr.ReadUInt16();
			e_cparhdr   = rdr.ReadUInt16();
			e_minalloc  = rdr.ReadUInt16();
			e_maxalloc  = rdr.ReadUInt16();
			e_ss        = rdr.ReadUInt16();
			e_sp        = rdr.ReadUInt16();
			e_csum      = rdr.ReadUInt16();
			e_ip        = rdr.ReadUInt16();
			e_cs        = rdr.ReadUInt16();
			e_lfarlc    = rdr.ReadUInt16();
			e_ovno      = rdr.ReadUInt16();
			
			e_res1 = new ushort[4];	// Reserved words
			for (int i = 0; i < 4; i++) e_res1[i] = rdr.ReadUInt16();

			e_oemid     = rdr.ReadUInt16();
			e_oeminfo   = rdr.ReadUInt16();

			e_res2 = new ushort[10];	// Reserved words
			for (int i = 0; i < 10; i++) e_res2[i] = rdr.ReadUInt16();

			e_lfanew    = rdr.ReadInt32();
		}
	}

	/// <summary>
	/// IMAGE_OS2_HEADER
	/// Windows New Executable (NE) Header for 16-bit Windows applications
	/// </summary>
	internal struct IMAGE_OS2_HEADER
	{
		internal ushort ne_magic;			// Magic number										0x00
		
		internal byte ne_ver;			// Version number										0x02
		
		internal byte ne_rev;			// Revision number										0x03
		
		internal ushort ne_enttab;		// Offset of Entry Table								0x04
		
		internal ushort ne_cbenttab;		// Number of bytes in Entry Table						0x06
		
		internal uint ne_crc;			// Checksum of whole file								0x08
		
		internal ushort ne_flags;		// Flag word												0x0C
		
		internal ushort ne_autodata;		// Automatic data segment number						0x0E
		
		internal ushort ne_heap;			// Initial heap allocation								0x10
		
		internal ushort ne_stack;		// Initial stack allocation								0x12
		
		internal uint ne_csip;			// Initial CS:IP setting									0x14
		
		internal uint ne_sssp;			// Initial SS:SP setting									0x18
		
		internal ushort ne_cseg;			// Count of file segments								0x1C
		
		internal ushort ne_cmod;			// Entries in Module Reference Table					0x1E
		
		internal ushort ne_cbnrestab;	// Size of non-resident name table						0x20
		
		internal ushort ne_segtab;		// Offset of Segment Table								0x22
		
		internal ushort ne_rsrctab;		// Offset of Resource Table								0x24
		
		internal ushort ne_restab;		// Offset of resident name table						0x26
		
		internal ushort ne_modtab;		// Offset of Module Reference Table						0x28
		
		internal ushort ne_imptab;		// Offset of Imported Names Table (array of counted strings, terminated with string of length 00h)
		
		internal uint ne_nrestab;		// Offset of Non-resident Names Table (array of counted strings, terminated with string of length 00h)
		
		internal ushort ne_cmovent;		// Count of movable entries								0x30
		
		internal ushort ne_align;		// Segment alignment shift count						0x32
		
		internal ushort ne_cres;			// Count of resourse table segments						0x34
		
		internal byte ne_exetyp;		// Target Operating System								0x36
		
		internal byte ne_flagsothers;	// Other .EXE flags (80286 & 80386 operation)			0x37
		
		internal ushort ne_pretthunks;	// Offset to return thunks								0x38
		
		internal ushort ne_psegrefbytes;	// Offset to segment ref. bytes							0x3A

		internal ushort ne_swaparea;		// Reserved by Microsoft								0x3C
		
		internal ushort ne_expver;		// Expected Windows version								0x3E

		internal IMAGE_OS2_HEADER (BlobReader rdr)
		{
			ne_magic          = rdr.ReadUInt16();
			ne_ver            = rdr.ReadByte();
			ne_rev            = rdr.ReadByte();
			ne_enttab         = rdr.ReadUInt16();
			ne_cbenttab       = rdr.ReadUInt16();
			ne_crc            = rdr.ReadUInt32();
			ne_flags          = rdr.ReadUInt16();
			ne_autodata       = rdr.ReadUInt16();
			ne_heap        	  = rdr.ReadUInt16();
			ne_stack          = rdr.ReadUInt16();
			ne_csip         	  = rdr.ReadUInt32();
			ne_sssp        	  = rdr.ReadUInt32();
			ne_cseg        	  = rdr.ReadUInt16();
			ne_cmod        	  = rdr.ReadUInt16();
			ne_cbnrestab      = rdr.ReadUInt16();
			ne_segtab     	  = rdr.ReadUInt16();
			ne_rsrctab        = rdr.ReadUInt16();
			ne_restab         = rdr.ReadUInt16();
			ne_modtab         = rdr.ReadUInt16();
			ne_imptab         = rdr.ReadUInt16();
			ne_nrestab        = rdr.ReadUInt32();
			ne_cmovent        = rdr.ReadUInt16();
			ne_align       	  = rdr.ReadUInt16();
			ne_cres        	  = rdr.ReadUInt16();
			ne_exetyp      	  = rdr.ReadByte();
			ne_flagsothers 	  = rdr.ReadByte();
			ne_pretthunks   	  = rdr.ReadUInt16();
			ne_psegrefbytes   = rdr.ReadUInt16();
			ne_swaparea       = rdr.ReadUInt16();
			ne_expver      	  = rdr.ReadUInt16();
		}
	}
	#endregion Executable Header Def

	#region Bitmap Header Def
	internal class BITMAPINFO
	{
		internal uint biSize;		// biSize = 40;
		internal int biWidth;		// biWidth = tinfo.hBitmapArray[0].bmWidth * 2;
		internal int biHeight;	// biHeight = tinfo.hBitmapArray[0].bmHeight * 2;
		internal short biPlanes;		// biPlanes = 1;
		internal short biBitCount;	// biBitCount = 4;
		internal uint biCompression;// biCompression = BI_RGB;
		internal uint biSizeImage;	// biSizeImage = _ROUND((pix.xpels * 16 / 8), 4) * pix.ypels * 2;
		internal int biXPelsPerMeter;// biXPelsPerMeter = 0;
		internal int biYPelsPerMeter;// biYPelsPerMeter = 7;
		internal uint biClrUsed;		// biClrUsed = 0;
		internal uint biClrImportant;// biClrImportant = 0;

		internal BITMAPINFO (byte[] data)
		{
			MemoryStream rdr = new MemoryStream (data);
			BinaryReader br = new BinaryReader (rdr);

			biSize = br.ReadUInt32();
			biWidth = br.ReadInt32();
			biHeight = br.ReadInt32();
			biPlanes = br.ReadInt16();
			biBitCount = br.ReadInt16();
			biCompression = br.ReadUInt32();
			biSizeImage = br.ReadUInt32();
			biXPelsPerMeter = br.ReadInt32();
			biYPelsPerMeter = br.ReadInt32();
			biClrUsed = br.ReadUInt32();
			biClrImportant = br.ReadUInt32();
		}

		internal BITMAPINFO (BinaryReader rdr)
		{
			biSize = rdr.ReadUInt32();
			biWidth = rdr.ReadInt32();
			biHeight = rdr.ReadInt32();
			biPlanes = rdr.ReadInt16();
			biBitCount = rdr.ReadInt16();
			biCompression = rdr.ReadUInt32();
			biSizeImage = rdr.ReadUInt32();
			biXPelsPerMeter = rdr.ReadInt32();
			biYPelsPerMeter = rdr.ReadInt32();
			biClrUsed = rdr.ReadUInt32();
			biClrImportant = rdr.ReadUInt32();
		}
	}
	#endregion Bitmap Header Def
}
