using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Drawing.Win32;
using System.Text;

using log4net;
using log4net.Config;

namespace ExtractBitmap {
	#region BitmapExtractor class
	public class BitmapExtractor {


		// IMAGE_OS2_SIGNATURE Image is 16-bit OS/2
		private const uint IMAGE_UNKNOWN_SIGNATURE = 0x00000000;
		private const uint IMAGE_DOS_SIGNATURE = 0x00005A4D;
		private const uint IMAGE_OS2_SIGNATURE = 0x0000454E;
		private const uint IMAGE_OS2_SIGNATURE_LE = 0x0000454C;
		private const uint IMAGE_VXD_SIGNATURE = 0x0000454C;
		private const uint IMAGE_NT_SIGNATURE = 0x00004550;

		private const uint LOAD_LIBRARY_AS_DATAFILE = 0x00000002;

		public static readonly string scBitmapLow = "LOGO001";
		public static readonly string scBitmapHigh = "LOGO002";

		private static int? nColors = null;
		private static readonly string[] LowHigh = new string[] { scBitmapLow, scBitmapHigh };
		private static readonly string[] HighLow = new string[] { scBitmapHigh, scBitmapLow };

		private enum IMAGE_TYPE {
			Unknown = 0,
			_16BIT = 1,
			_32BIT = 2
		}

		public static Bitmap GetBitmap(string filename, string sID) {
			string[] sLookUp = { sID };
			return GetBitmap(filename, sLookUp);
		}

		public static Bitmap GetBitmap(string filename, string[] sIDs) {
			Bitmap bmp;

			using (FileStream fstr = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
				BlobReader rdr = new BlobReader(fstr);
				IMAGE_TYPE imgType = read_xx_header(rdr);
				switch (imgType) {
				case IMAGE_TYPE._16BIT:
					bmp = GetTheBitmap16(fstr, sIDs);
					break;
				case IMAGE_TYPE._32BIT:
					fstr.Dispose();
					bmp = GetTheBitmap32(filename, sIDs); // Re-open the file with LoadLibrary.
					break;
				default:
					return null;
				}
			}
			return bmp;
		}

		public static string[] GetBitmapSearchOrder() {
			IntPtr hDC = IntPtr.Zero;
			try {
				if (nColors.HasValue == false) {
					// Get a screen device context and read the number of colors from NUMCOLORS.
					hDC = Api.GetDC(IntPtr.Zero);
					nColors = Api.GetDeviceCaps(hDC, Api.DeviceCap.NUMCOLORS);
				}
				// (bmpHigh or bmpLow)
				if (nColors.HasValue) {
					if ((nColors <= 16) && (nColors != -1)) {
						return LowHigh;
					}
					return HighLow;
				}
			} catch {
				// fall thru
			} finally {
				if (IntPtr.Zero != hDC) {
					Api.ReleaseDC(IntPtr.Zero, hDC);
				}
			}
			return LowHigh;
		}

		internal static Bitmap GetTheBitmap32(string filename, string[] sIDs) {
			IntPtr hModule = IntPtr.Zero;
			IntPtr hBitmap = IntPtr.Zero;
			try {
				hModule = Api.LoadLibraryEx(filename, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
				if (hModule != IntPtr.Zero) {
					foreach (string sID in sIDs) {
						hBitmap = Api.LoadBitmap(hModule, sID);
						if (hBitmap != IntPtr.Zero) {
							return Image.FromHbitmap(hBitmap);
						}
					}
				}
			} finally {
				try {
					if (hModule != IntPtr.Zero) {
						Api.FreeLibrary(hModule);
					}
					if (hBitmap != IntPtr.Zero) {
						Api.DeleteObject(hBitmap);
					}
				} catch {
					// Do nothing
				}
			}
			return null;
		}

		internal static Bitmap GetTheBitmap16(System.IO.FileStream fstr, string[] sIDs) {
			// This code sucks : I have no excuse other than I just did this from MS Tech Article Q74299.
			int lRet = 0;
			byte[] data;
			ushort shift;
			BlobReader blBC1;
			byte[] data2;
			BlobReader blBC2;

			BlobReader rdr = new BlobReader(fstr);
			rdr.BaseStream.Position = 0;
			IMAGE_DOS_HEADER h = new IMAGE_DOS_HEADER(rdr);
			rdr.BaseStream.Position = h.e_lfanew;
			IMAGE_OS2_HEADER ho = new IMAGE_OS2_HEADER(rdr);

			int nDif = ho.ne_restab - ho.ne_rsrctab;
			if (nDif > RTYPE.Size) {
				foreach (string s in sIDs) {
					lRet = 0;
					rdr.BaseStream.Position = (h.e_lfanew + ho.ne_rsrctab);
					data = rdr.ReadBytes(nDif);
					System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
					blBC1 = new BlobReader(ms);
					shift = 0;
					try {
						shift = blBC1.ReadUInt16();
					} catch (EndOfStreamException e) {
						if (log4net.l.log.IsDebugEnabled) {
							log4net.l.log.Debug(e);
						}
					}
					while (0 == lRet) {
						try {
							RTYPE rt = new RTYPE(blBC1);
							// 15 is RT_NAMETABLE, 2 is RT_BITMAP
							if (rt.wType == 0) {
								break; // Get out of while(0 == lRet)
							}
							for (int i = 0; i < rt.wCount; i++) {
								RINFO ri = new RINFO(blBC1);
								if ((rt.wType & 0x7FFF) == 0x000F) {// RT_NAMETABLE
									rdr.BaseStream.Position = (ri.wOffset << shift);
									data2 = rdr.ReadBytes((ri.wLength << shift));
									System.IO.MemoryStream ms2 = new System.IO.MemoryStream(data2);
									blBC2 = new BlobReader(ms2);
									NameTable nt;
									do {
										nt = new NameTable(blBC2);
										if (s == nt.name) {
											lRet = nt.wID;
										}
									} while (nt.wLength > 0);
								}
							}
						} catch (Exception e) {
							if (log4net.l.log.IsDebugEnabled) {
								log4net.l.log.Debug(e);
							}
							break;  // When lRet == 0 get out of while
						}
					}

					blBC1.BaseStream.Position = 0;
					try {
						shift = blBC1.ReadUInt16();
					} catch (EndOfStreamException ex) {
						if (log4net.l.log.IsDebugEnabled) {
							log4net.l.log.Debug(ex);
						}
					}
					while (true) {
						try {
							RTYPE rt = new RTYPE(blBC1);
							if (rt.wType == 0) {
								break; // Get out of while (true)
							}
							for (int i1 = 0; i1 < rt.wCount; i1++) {
								RINFO ri = new RINFO(blBC1);
								if ((ri.wID & 0x8000) == 0) {
									rdr.BaseStream.Position = h.e_lfanew + ho.ne_rsrctab + ri.wID;
									byte b = rdr.ReadByte();
									if (b > 0) {
										string name = rdr.ReadStringBytes(b);
										if (s == name) {
											lRet = ri.wID;
										}
									}
								}
								// 2 is RT_BITMAP
								if ((rt.wType & 0x7FFF) == 0x0002 && ri.wID == lRet) {
									rdr.BaseStream.Position = (ri.wOffset << shift);
									byte[] arrData = rdr.ReadBytes((ri.wLength << shift));
									BITMAPINFO bi = new BITMAPINFO(arrData);
									if (bi.biWidth <= 0 || bi.biHeight <= 0 || bi.biBitCount <= 0 || bi.biBitCount > 32) {
										throw new InvalidDataException("Unsupported bitmap dimensions or bit count.");
									}
									uint ClrUsed = bi.biClrUsed;
									if ((0 == ClrUsed) && (bi.biBitCount <= 8)) {
										ClrUsed = (1U << bi.biBitCount); // biBitCount 8 then biClrUsed = 256
									}
									long biSize = ((long)ClrUsed - 1) * 4;
									long tableOffset = 44 + biSize;
									long headerEnd = (long)bi.biSize + (long)ClrUsed * 4;
									if (bi.biCompression == 3) {
										headerEnd = Math.Max(headerEnd, (long)bi.biSize + 12);
									}
									if (tableOffset > arrData.Length || headerEnd > arrData.Length) {
										throw new InvalidDataException("Bitmap colour table exceeds resource data.");
									}
									long stride = (((long)bi.biWidth * bi.biBitCount + 31) / 32) * 4;
									long pixelBytes = (bi.biCompression == 0 || bi.biCompression == 3)
										? stride * bi.biHeight
										: (long)bi.biSizeImage;
									if (arrData.Length - tableOffset < pixelBytes) {
										throw new InvalidDataException("Bitmap pixel data exceeds resource data.");
									}
									int colorTableOffset = (int)tableOffset;
									IntPtr hdc = IntPtr.Zero;
									IntPtr hBitmap = IntPtr.Zero; 
									try {
										hdc = Api.GetDC(IntPtr.Zero);
										hBitmap = Api.CreateCompatibleBitmap(hdc, bi.biWidth, bi.biHeight);
										byte[] pixelMap = new byte[arrData.Length - colorTableOffset];
										for (int j = colorTableOffset; j < arrData.Length; j++) {
											pixelMap[j - colorTableOffset] = arrData[j];
										}
										// bfOffBits = 78 : header size is 54, color Palette 4*6 = 24
										// total offset 54 + 24 = 78 (But windows added 2 more)
										Api.SetDIBits(hdc, hBitmap, 0, (uint)bi.biHeight, ref pixelMap[0], arrData, 
											Api.DibColorTableType.DIB_RGB_COLORS);
										using (Bitmap tmp = Image.FromHbitmap(hBitmap)) {
											return new Bitmap(tmp);
										}
									} finally {
										try {
											if (hdc != IntPtr.Zero) {
												Api.ReleaseDC(IntPtr.Zero, hdc);
											}
											if (hBitmap != IntPtr.Zero) {
												Api.DeleteObject(hBitmap);
											}
										} catch {
											// Do nothing
										}
									}
 									}
							}

						} catch (Exception e) {
							if (log4net.l.log.IsDebugEnabled) {
								log4net.l.log.Debug(e);
							}
							break; // When lRet == 0 get out of while
						}
					}
				}
			}
			return null;
		}

		static IMAGE_TYPE read_xx_header(BlobReader rdr) {
			IMAGE_DOS_HEADER docHeader = new IMAGE_DOS_HEADER(rdr);
			if (docHeader.e_magic != IMAGE_DOS_SIGNATURE) {
				return IMAGE_TYPE.Unknown;
			}
			rdr.BaseStream.Position = docHeader.e_lfanew;
			uint sig = rdr.ReadUInt16();
			rdr.BaseStream.Position = docHeader.e_lfanew;
			if (sig == IMAGE_OS2_SIGNATURE) {
				return IMAGE_TYPE._16BIT;
			}
			else if (sig == IMAGE_NT_SIGNATURE) {
				return IMAGE_TYPE._32BIT;
			} else {
				return IMAGE_TYPE.Unknown;
			}
		}

	}
	#endregion

	#region BlobReader class
	// This class has one purpose, to read characters from file the bareque way,
	// in which they are not null terminated as .Net would like to
	internal class BlobReader : BinaryReader {
		internal BlobReader(Stream s) 
			: base(s) {
		}
		internal string ReadStringBytes(int count) {
			byte[] data = ReadBytes(count);
			return System.Text.Encoding.Default.GetString(data);
		}

		internal string ReadStringwchars(int count) {
			byte[] data = ReadBytes(count * 2);
			UnicodeEncoding ue = new UnicodeEncoding();
			return ue.GetString(data);
		}

		internal string ReadStringChars() {
			string lString = "";
			byte b = ReadByte();
			while (b != 0) {
				if (b == 0) {
					break; // Get out of while(b != 0)
				}
				lString += System.Convert.ToChar(b);
				b = ReadByte();
			}
			return lString;
		}
	}
	#endregion

	#region RTYPE class
	// Resource Type Info
	internal class RTYPE {

		// Struct sizes
		internal const ushort Size = 8;  // Resource type header size

		// Instance members
		internal ushort wType;     // Resource type
		internal ushort wCount;    // Number of resources of this type
		internal uint lReserved;

		internal RTYPE(BlobReader rdr) {
			if (rdr.BaseStream.Length - rdr.BaseStream.Position >= RTYPE.Size) {
				this.wType = rdr.ReadUInt16();
				this.wCount = rdr.ReadUInt16();
				this.lReserved = rdr.ReadUInt32();
			} else {
				rdr.BaseStream.Position = rdr.BaseStream.Length;
			}
		}

		internal RTYPE(byte[] data, int offset) {
			MemoryStream memStream = new MemoryStream(data);
			BinaryReader br = new BinaryReader(memStream);
			br.BaseStream.Position = offset;
			wType = br.ReadUInt16();
			wCount = br.ReadUInt16();
			lReserved = br.ReadUInt32();
		}

		internal string ToString() {
			return string.Format("RTYPE({0}, {1}", wType.ToString("X"), wCount.ToString("X"));
		}
	}
	#endregion

	#region RINFO class
	// Resource Info
	internal class RINFO {
		// Struct sizes
		internal const ushort Size = 12;  // Resource info entry size

		internal ushort wOffset;     // Location in file relative to RESTYPE_SHIFT
		internal ushort wLength;     // Length of resource relative to RESTYPE_SHIFT
		internal ushort wFlags;      // Flags
		internal ushort wID;         // ID
		internal uint lReserved;

		internal RINFO(BlobReader rdr) {
			if (rdr.BaseStream.Length - rdr.BaseStream.Position >= RINFO.Size) {
				this.wOffset = rdr.ReadUInt16();
				this.wLength = rdr.ReadUInt16();
				this.wFlags = rdr.ReadUInt16();
				this.wID = rdr.ReadUInt16();
				this.lReserved = rdr.ReadUInt32();
			} else {
				rdr.BaseStream.Position = rdr.BaseStream.Length;
			}
		}

		internal RINFO(byte[] data, int offset) {
			MemoryStream memStream = new MemoryStream(data);
			BinaryReader br = new BinaryReader(memStream);
			br.BaseStream.Position = offset;
			wOffset = br.ReadUInt16();
			wLength = br.ReadUInt16();
			wFlags = br.ReadUInt16();
			wID = br.ReadUInt16();
			lReserved = br.ReadUInt32();
		}

		internal string ToString() {
			return string.Format("RINFO({0}, {1}, {2}, {3}",
				wOffset.ToString("X"), wLength.ToString("X"), wFlags.ToString("X"), wID.ToString("X"));
		}
	}
	#endregion

	#region NameTable class
	internal class NameTable {

		internal ushort wLength;
		internal ushort wRes1;
		internal ushort wID;
		internal byte wRes2;
		internal string name;
		internal NameTable(BlobReader rdr) {
			long currentPosition = rdr.BaseStream.Position;
			this.wLength = rdr.ReadUInt16();
			this.wRes1 = rdr.ReadUInt16();
			this.wID = rdr.ReadUInt16();
			this.wRes2 = rdr.ReadByte();
			this.name = rdr.ReadStringChars();
			rdr.BaseStream.Position = currentPosition + this.wLength;

		}
		internal NameTable(byte[] data, int offset) {
			MemoryStream memStream = new MemoryStream(data);
			BlobReader br = new BlobReader(memStream);
			br.BaseStream.Position = offset;
			long currentPosition = br.BaseStream.Position;
			this.wLength = br.ReadUInt16();
			this.wRes1 = br.ReadUInt16();
			this.wID = br.ReadUInt16();
			this.wRes2 = br.ReadByte();
			this.name = br.ReadStringChars();
			br.BaseStream.Position = currentPosition + this.wLength;
		}
	}
	#endregion

	#region IMAGE_DOS_HEADER struct
	internal struct IMAGE_DOS_HEADER {      // DOS .EXE header
		internal ushort   e_magic;                     // Magic number
		internal ushort   e_cblp;                      // Bytes on last page of file
		internal ushort   e_cp;                        // Pages in file
		internal ushort   e_crlc;                      // Relocations
		internal ushort   e_cparhdr;                   // Size of header in paragraphs
		internal ushort   e_minalloc;                  // Minimum extra paragraphs needed
		internal ushort   e_maxalloc;                  // Maximum extra paragraphs needed
		internal ushort   e_ss;                        // Initial (relative) SS value
		internal ushort   e_sp;                        // Initial SP value
		internal ushort   e_csum;                      // Checksum
		internal ushort   e_ip;                        // Initial IP value
		internal ushort   e_cs;                        // Initial (relative) CS value
		internal ushort   e_lfarlc;                    // File address of relocation table
		internal ushort   e_ovno;                      // Overlay number
		internal ushort[] e_res1;                      // Reserved words
		internal ushort   e_oemid;                     // OEM identifier (for e_oeminfo)
		internal ushort   e_oeminfo;                   // OEM information; e_oemid specific
		internal ushort[] e_res2;                      // Reserved words
		internal int      e_lfanew;                    // File address of new exe header

		internal IMAGE_DOS_HEADER(BlobReader rdr) {
			this.e_magic = rdr.ReadUInt16();
			this.e_cblp = rdr.ReadUInt16();
			this.e_cp = rdr.ReadUInt16();
			this.e_crlc = rdr.ReadUInt16();
			this.e_cparhdr = rdr.ReadUInt16();
			this.e_minalloc = rdr.ReadUInt16();
			this.e_maxalloc = rdr.ReadUInt16();
			this.e_ss = rdr.ReadUInt16();
			this.e_sp = rdr.ReadUInt16();
			this.e_csum = rdr.ReadUInt16();
			this.e_ip = rdr.ReadUInt16();
			this.e_cs = rdr.ReadUInt16();
			this.e_lfarlc = rdr.ReadUInt16();
			this.e_ovno = rdr.ReadUInt16();
			this.e_res1 = new ushort[4];
			for (int i = 0; i < 4; i++) {
				e_res1[i] = rdr.ReadUInt16();
			}
			this.e_oemid = rdr.ReadUInt16();
			this.e_oeminfo = rdr.ReadUInt16();
			this.e_res2 = new ushort[10];
			for (int i = 0; i < 10; i++) {
				e_res2[i] = rdr.ReadUInt16();
			}
			this.e_lfanew = rdr.ReadInt32();
		}
	}
	#endregion

	#region IMAGE_OS2_HEADER struct
	// OS/2 .EXE header
	internal struct IMAGE_OS2_HEADER {
		internal ushort ne_magic;                    // Magic number
		internal byte ne_ver;                        // Version number
		internal byte ne_rev;                        // Revision number
		internal ushort ne_enttab;                   // Offset of Entry Table
		internal ushort ne_cbenttab;                 // Number of bytes in Entry Table
		internal uint ne_crc;                        // Checksum of whole file
		internal ushort ne_flags;                    // Flag word
		internal ushort ne_autodata;                 // Automatic data segment number
		internal ushort ne_heap;                     // Initial heap allocation
		internal ushort ne_stack;                    // Initial stack allocation
		internal uint ne_csip;                       // Initial CS:IP setting
		internal uint ne_sssp;                       // Initial SS:SP setting
		internal ushort ne_cseg;                     // Count of file segments
		internal ushort ne_cmod;                     // Entries in Module Reference Table
		internal ushort ne_cbnrestab;                // Size of non-resident name table
		internal ushort ne_segtab;                   // Offset of Segment Table
		internal ushort ne_rsrctab;                  // Offset of Resource Table
		internal ushort ne_restab;                   // Offset of resident name table
		internal ushort ne_modtab;                   // Offset of Module Reference Table
		internal ushort ne_imptab;                   // Offset of Imported Names Table
		internal uint ne_nrestab;                    // Offset of Non-resident Names Table
		internal ushort ne_cmovent;                  // Count of movable entries
		internal ushort ne_align;                    // Segment alignment shift count
		internal ushort ne_cres;                     // Count of resource segments
		internal byte ne_exetyp;                     // Target Operating system
		internal byte ne_flagsothers;                // Other .EXE flags
		internal ushort ne_pretthunks;               // Offset to return thunks
		internal ushort ne_psegrefbytes;             // Offset to segment ref. bytes
		internal ushort ne_swaparea;                 // Minimum code swap area size
		internal ushort ne_expver;                   // Expected Windows version number

		internal IMAGE_OS2_HEADER(BlobReader rdr) {
			this.ne_magic = rdr.ReadUInt16();          // Magic number
			this.ne_ver = rdr.ReadByte();              // Version number
			this.ne_rev = rdr.ReadByte();              // Revision number
			this.ne_enttab = rdr.ReadUInt16();         // Offset of Entry Table
			this.ne_cbenttab = rdr.ReadUInt16();       // Number of bytes in Entry Table
			this.ne_crc = rdr.ReadUInt32();            // Checksum of whole file
			this.ne_flags = rdr.ReadUInt16();          // Flag word
			this.ne_autodata = rdr.ReadUInt16();       // Automatic data segment number
			this.ne_heap = rdr.ReadUInt16();           // Initial heap allocation
			this.ne_stack = rdr.ReadUInt16();          // Initial stack allocation
			this.ne_csip = rdr.ReadUInt32();           // Initial CS:IP setting
			this.ne_sssp = rdr.ReadUInt32();           // Initial SS:SP setting
			this.ne_cseg = rdr.ReadUInt16();           // Count of file segments
			this.ne_cmod = rdr.ReadUInt16();           // Entries in Module Reference Table
			this.ne_cbnrestab = rdr.ReadUInt16();      // Size of non-resident name table
			this.ne_segtab = rdr.ReadUInt16();         // Offset of Segment Table
			this.ne_rsrctab = rdr.ReadUInt16();        // Offset of Resource Table
			this.ne_restab = rdr.ReadUInt16();         // Offset of resident name table
			this.ne_modtab = rdr.ReadUInt16();         // Offset of Module Reference Table
			this.ne_imptab = rdr.ReadUInt16();         // Offset of Imported Names Table
			this.ne_nrestab = rdr.ReadUInt32();        // Offset of Non-resident Names Table
			this.ne_cmovent = rdr.ReadUInt16();        // Count of movable entries
			this.ne_align = rdr.ReadUInt16();          // Segment alignment shift count
			this.ne_cres = rdr.ReadUInt16();           // Count of resource segments
			this.ne_exetyp = rdr.ReadByte();           // Target Operating system
			this.ne_flagsothers = rdr.ReadByte();      // Other .EXE flags
			this.ne_pretthunks = rdr.ReadUInt16();     // Offset to return thunks
			this.ne_psegrefbytes = rdr.ReadUInt16();   // Offset to segment ref. bytes
			this.ne_swaparea = rdr.ReadUInt16();       // Minimum code swap area size
			this.ne_expver = rdr.ReadUInt16();          // Expected Windows version number
		}
	}

	#endregion

	#region BITMAPINFO class
	// Don't convert to struct OR convert with anyway components as members for now
	// had some odd behavior
	internal class BITMAPINFO {
		internal uint biSize;
		internal int biWidth;
		internal int biHeight;
		internal short biPlanes;
		internal short biBitCount;
		internal uint biCompression;
		internal uint biSizeImage;
		internal int biXPelsPerMeter;
		internal int biYPelsPerMeter;
		internal uint biClrUsed;
		internal uint biClrImportant;
		internal BITMAPINFO(byte[] data) {
			MemoryStream memStream = new MemoryStream(data);
			BinaryReader br = new BinaryReader(memStream);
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

		internal BITMAPINFO(BinaryReader rdr) {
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
	#endregion

}
