/*
 * Adds fixed-width string fields to BinaryReader and BinaryWriter. One kind stores
 * Encoding.Default bytes, one stores UTF-16 characters, and one puts a ushort character count
 * before a UTF-16 field. The readers consume a fixed width: count bytes, or count*2 bytes, plus
 * two bytes for the length prefix.
 */
using System;
using System.IO;
using System.Text;


namespace NoahFrameworkUtility
{
	/// <summary>
	/// BlobReader --> binary reader with fixed-width string helpers
	/// </summary>
	public class BlobReader : BinaryReader
	{
		public BlobReader(Stream s) : base(s)
		{
		}

		public string ReadStringBytes(int count)
		{
			byte[] bytes=base.ReadBytes(count);
			// Keeps only the text before the first NUL, so a field holding "AB" followed by zero
			// padding reads back as "AB".
			return Encoding.Default.GetString(bytes).Split("\0".ToCharArray())[0];
		}

		/// <summary>
		/// count is in characters, two bytes each; on an error the exception is traced and an empty
		/// string is returned instead of thrown.
		/// </summary>
		public string ReadStringWChars(int count)
		{
			try
			{
				byte[] bytes=base.ReadBytes(count*2);
				UnicodeEncoding unicode=new UnicodeEncoding();
				return unicode.GetString(bytes).Split("\0".ToCharArray())[0];
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
			return "";
		}

		public string ReadStringWCharsWithLen(int count)
		{
			try
			{
				ushort nLength=base.ReadUInt16();
				byte[] bytes=base.ReadBytes(count*2);
				UnicodeEncoding unicode=new UnicodeEncoding();
				string str=unicode.GetString(bytes);
				// The stored length trims the field, and Math.Min keeps Substring in range when
				// the prefix is larger than the decoded text.
				return str.Substring(0, Math.Min((int)nLength, str.Length));
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
			}
			return "";
		}
	}

	/// <summary>
	/// BlobWriter --> binary writer with fixed-width string helpers
	/// </summary>
	public class BlobWriter : BinaryWriter
	{
		public BlobWriter(Stream s) : base(s)
		{
		}

		public void WriteStringBytes(string s, int count)
		{
			byte[] bytes=Encoding.Default.GetBytes(s);
			base.Write(bytes);
			// Pads with zero bytes from the string's character count up to count: "AB" with count
			// 5 writes two text bytes and three zeros.
			for (int nIndex=s.Length; nIndex<count; nIndex++)
			{
				base.Write((byte)0);
			}
		}

		public void WriteStringWChars(string s, int count)
		{
			try
			{
				UnicodeEncoding unicode=new UnicodeEncoding();
				byte[] bytes=unicode.GetBytes(s);
				// Writes at most count characters, then one two-byte zero per missing character:
				// "AB" with count 4 gives 4 text bytes and 4 zero bytes, 8 in all.
				base.Write(bytes, 0, Math.Min(bytes.Length, count*2));
				for (int nIndex=s.Length; nIndex<count; nIndex++)
				{
					base.Write((ushort)0);
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			}
		}

		public void WriteStringWCharsWithLen(string s, int count)
		{
			try
			{
				// The prefix holds the full string length, while WriteStringWChars may cut the
				// text to count characters.
				ushort nLength=(ushort)s.Length;
				base.Write(nLength);
				WriteStringWChars(s, count);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e);
				throw;
			}
		}
	}
}
