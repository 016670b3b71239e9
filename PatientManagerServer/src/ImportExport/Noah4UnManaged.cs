/*
 * Provides the low-level pieces for a binary blob file and an XML output stream. BlobWriterBase
 * appends records, each laid out as a 32-bit total length, a 32-bit type whose top bit marks
 * compression, an optional original length, then the payload. It returns the stream position after
 * the record, and BlobReaderBase seeks to an offset and reverses that layout. Compression picks
 * its codec once, lazily, and passes bytes through unchanged when SharpZipLib cannot be loaded.
 * Nha_utils copies fixed-layout structs such as PatientSectionClientInfo to and from raw bytes.
 * NoahXmlWriter wraps an XmlWriter and silently skips empty strings and DateTime.MinValue dates.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.IO;
using log4net;
using NoahSystemCS_SharedLib;


namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Fixed 96-byte ANSI layout: PatientNo at 0, FirstName at 21, LastName at 52, BirthDay at 83
    /// and FileOffset at 92. 21+31+31+9 = 92 is already a multiple of 4, so no padding is inserted
    /// before the int.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 0x60)]
    public struct PatientSectionClientInfo
    {
        /// <summary>
        /// ByValTStr reserves room for a terminator, so at most 20 characters survive marshalling;
        /// longer text is truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public String PatientNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public String FirstName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public String LastName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public String BirthDay;
        [MarshalAs(UnmanagedType.I4)]
        public int FileOffset;

        /// <summary>
        /// Hard-coded to 96 to match the Size = 0x60 in StructLayout; both must change together if
        /// a field is added.
        /// </summary>
        static internal int Size
        {
            get
            {
                return 96;
            }
        }
    }
    internal class BlobWriterBase : IDisposable
    {
        FileStream m_fs;
        BinaryWriter m_wrt;

        private bool _disposed;
        /// <summary>
        /// FileMode.Create truncates any existing file of that name, so a writer always starts from
        /// an empty file.
        /// </summary>
        internal BlobWriterBase(String filename)
        {
            m_fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            m_wrt = new BinaryWriter(m_fs);
        }
        /// <summary>
        /// Settable so a caller can seek back and overwrite bytes already written, then move
        /// forward again.
        /// </summary>
        internal long Position
        {
            get { return m_wrt.BaseStream.Position; }
            set { m_wrt.BaseStream.Position = value; }
        }

        internal void Close()
        {
            if (m_fs != null)
            {
                m_fs.Close();
            }
            if (m_wrt != null)
            {
                m_wrt.Close();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }

        /// <summary>
        /// The _disposed flag makes a second Dispose call a no-op, and nulling the fields keeps
        /// Close from touching disposed objects afterwards.
        /// </summary>
        private void InternalDispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Suppress finalization.
                    GC.SuppressFinalize(this);
                    if (m_fs != null)
                    {
                        m_fs.Dispose();
                        m_fs = null;
                    }
                    if (m_wrt != null)
                    {
                        m_wrt.Dispose();
                        m_wrt = null;
                    }
                }

                _disposed = true;
            }
        }


        /// <summary>
        /// Returns the stream position just after the record, which is where the next appended
        /// record will start. For an uncompressed 100-byte payload written at offset 0, the record
        /// spans 108 bytes and 108 is returned.
        /// </summary>
        internal long WriteBlob(byte[] data, uint type, bool compressed)
        {
            try
            {
                if (compressed)
                {
                    int dataLength = data.Length;
                    // When SharpZipLib is unavailable, Compress returns the input unchanged but
                    // the compression bit is still set below. Reading then works only because
                    // Decompress passes the bytes through in the same way.
                    data = Compression.Compress(data);
                    // The top bit of the type carries the compression flag, so type values used by
                    // callers must fit in the lower 31 bits.
                    type |= 0x80000000;
                    // The length counts its own 4 bytes, so a 60-byte compressed payload gives 72,
                    // and the reader subtracts 12 to recover 60.
                    int l = data.Length + 4 + 4 + 4;  // blob-len + compress-flag + type + origLength
                    m_wrt.Write(l);
                    m_wrt.Write(type);
                    // The uncompressed size is stored, but ReadBlob reads and discards it;
                    // Decompress does not need it.
                    m_wrt.Write(dataLength);
                }
                else
                {
                    int l = data.Length + 4 + 4;  // blob-len + type
                    m_wrt.Write(l);
                    m_wrt.Write(type);
                }
                m_wrt.Write(data);
            }
            catch (Exception ex)
            {
                // Logs and rethrows with a bare throw so the caller gets the original exception
                // and stack trace. Any bytes already written for this record stay in the file.
                log4net.l.log.Error("WriteBlob: " + ex);
                throw;
            }
            return m_wrt.BaseStream.Position;
        }
    }
    internal class BlobReaderBase : IDisposable
    {
        FileStream m_fs;
        BinaryReader m_rdr;
        private bool _disposed;

        internal BlobReaderBase(String filename)
        {
            m_fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            m_rdr = new BinaryReader(m_fs);
        }
        internal void Close()
        {
            if (m_fs != null)
            {
                m_fs.Close();
            }
            if (m_rdr != null)
            {
                m_rdr.Close();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }

        private void InternalDispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Suppress finalization.
                    GC.SuppressFinalize(this);
                    if (m_fs != null)
                    {
                        m_fs.Dispose();
                        m_fs = null;
                    }
                    if (m_rdr != null)
                    {
                        m_rdr.Dispose();
                        m_rdr = null;
                    }
                }

                _disposed = true;
            }
        }
        /// <summary>
        /// offset must point at the first byte of a record; any other value makes the length and
        /// type read as arbitrary data.
        /// </summary>
        internal byte[] ReadBlob(long offset)
        {
            m_rdr.BaseStream.Position = offset;
            byte[] data;
            int blobLen = m_rdr.ReadInt32();
            // A record of 8 bytes or fewer has no payload and yields null rather than an empty
            // array, so callers must check for null.
            if (blobLen - 8 < 1)
            {
                return null;
            }
            uint blobtype = m_rdr.ReadUInt32();
            if ((blobtype & 0x80000000) != 0)
            {
                m_rdr.ReadInt32();
                // blobLen - 12 strips the length, type and original-length fields. If the file
                // ends early, ReadBytes returns fewer bytes instead of throwing.
                data = m_rdr.ReadBytes(blobLen - 8 - 4);
                data = Compression.Decompress(data);
            }
            else
            {
                data = m_rdr.ReadBytes(blobLen - 8);
            }
            return data;
        }
        internal long Position
        {
            get { return m_rdr.BaseStream.Position; }
            set { m_rdr.BaseStream.Position = value; }
        }
    }

    internal class Nha_utils
    {
        internal class log : log4net.log { }

        /// <summary>
        /// Uses only the first Marshal.SizeOf bytes. For PatientSectionClientInfo, a 95-byte array
        /// returns null and a 200-byte array is read from its first 96 bytes.
        /// </summary>
        internal static object RawDeserialize(byte[] rawdatas, Type anytype)
        {
            int rawsize = Marshal.SizeOf(anytype);
            if (rawdatas == null || rawsize > rawdatas.Length)
                return null;
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.Copy(rawdatas, 0, buffer, rawsize);
            object retobj = Marshal.PtrToStructure(buffer, anytype);
            Marshal.FreeHGlobal(buffer);
            return retobj;
        }

        /// <summary>
        /// The result is always exactly Marshal.SizeOf bytes long, 96 for PatientSectionClientInfo.
        /// The false argument tells StructureToPtr not to free old contents, since the buffer was
        /// just allocated.
        /// </summary>
        internal static byte[] RawSerialize(object anything)
        {
            int rawsize = Marshal.SizeOf(anything);
            IntPtr buffer = Marshal.AllocHGlobal(rawsize);
            Marshal.StructureToPtr(anything, buffer, false);
            byte[] rawdatas = new byte[rawsize];
            Marshal.Copy(buffer, rawdatas, 0, rawsize);
            Marshal.FreeHGlobal(buffer);
            return rawdatas;
        }
    }
    internal class NoahXmlWriter : IDisposable
    {
        System.Xml.XmlWriter output;
        private bool _disposed;

        internal NoahXmlWriter(Stream stream)
        {
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            output = System.Xml.XmlWriter.Create(stream, settings);
        }

        /// <summary>
        /// Flushes before closing so buffered XML reaches the stream. Setting output to null makes
        /// a later Dispose skip it.
        /// </summary>
        internal void Close()
        {
            if (output != null)
            {
                output.Flush();
                output.Close();
                output = null;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }

        private void InternalDispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Suppress finalization.
                    GC.SuppressFinalize(this);
                    if (output != null)
                    {
                        output.Close();
                        output = null;
                    }
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// A null or empty value writes no attribute at all, so readers must treat a missing
        /// attribute as empty.
        /// </summary>
        internal void WriteAttributeString(string attributename, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                output.WriteAttributeString(attributename, value);
            }
        }
        /// <summary>
        /// Only formats[0] and formats[1] are used. AsNoah3 drops the dashes from the date part,
        /// and ':' in a custom format is the current culture's time separator, so output can vary
        /// by culture. DateTime.MinValue writes nothing.
        /// </summary>
        internal void WriteAttributeString(string attributename, DateTime value, bool bIncludeTime, bool AsNoah3)
        {
            if (value != DateTime.MinValue)
            {
                string[] formats = { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "dd.MM.yy", "yyyy-MM-ddTHH:mm:ss:fff" };
                if (AsNoah3)
                {
                    formats = new string[] { "yyyyMMddTHH:mm:ss", "yyyyMMdd", "dd.MM.yy", "yyyyMMddTHH:mm:ss:fff" };
                }
                if (bIncludeTime)
                {
                    WriteAttributeString(attributename, value.ToString(formats[0]));
                }
                else
                {
                    WriteAttributeString(attributename, value.ToString(formats[1]));
                }
            }
        }

        internal void WriteAttributeString(string attributename, DateTime value, bool AsNoah3)
        {
            WriteAttributeString(attributename, value, true, AsNoah3);
        }

        /// <summary>
        /// Always writes lowercase "true" or "false"; because neither is empty, the attribute is
        /// never skipped.
        /// </summary>
        internal void WriteAttributeString(string attributename, bool value)
        {
            WriteAttributeString(attributename, value ? "true" : "false");
        }

        internal void WriteElementString(string elementname, string value)
        {
            if (!String.IsNullOrEmpty(value))
            {
                output.WriteElementString(elementname, value);
            }
        }
        /// <summary>
        /// Same skipping and formats as the attribute version, without the AsNoah3 variant.
        /// </summary>
        internal void WriteElementString(string elementname, DateTime value, bool bIncludeTime)
        {
            if (value != DateTime.MinValue)
            {
                string[] formats = { "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd", "dd.MM.yy", "yyyy-MM-ddTHH:mm:ss:fff" };
                if (bIncludeTime)
                {
                    WriteElementString(elementname, value.ToString(formats[0]));
                }
                else
                {
                    WriteElementString(elementname, value.ToString(formats[1]));
                }
            }
        }
        internal void WriteElementString(string elementname, DateTime value)
        {
            WriteElementString(elementname, value, true);
        }

        internal void WriteStartElement(String name)
        {
            output.WriteStartElement(name);
        }

        internal void WriteEndElement()
        {
            output.WriteEndElement();
        }

        internal void WriteStartDocument()
        {
            output.WriteStartDocument();
        }

        internal void WriteEndDocument()
        {
            output.WriteEndDocument();
        }

        internal void WriteBinHex(byte[] data, int offset, int length)
        {
            output.WriteBinHex(data, offset, length);
        }
        internal void WriteBase64(byte[] data, int offset, int length)
        {
            output.WriteBase64(data, offset, length);
        }
        /// <summary>
        /// Writes a complete element holding the Base64 text; data must not be null, because its
        /// Length is read.
        /// </summary>
        internal void WriteBase64Element(string name, byte[] data)
        {
            output.WriteStartElement(name);
            output.WriteBase64(data, 0, data.Length);
            output.WriteEndElement();
        }
    }
    public class Noah4PatientDirectory : Noah4Patient
    {
        public long offset
        {
            get;
            set;
        }
        public NativeImportOptions ImportOption
        { get; set; }
        public int forcedid
        {
            get;
            set;
        }
        public bool ForceUseThisPatientNo
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Codec selection is cached in a static field for the process lifetime and shared by Compress
    /// and Decompress.
    /// </summary>
    class Compression
    {
        /// <summary>
        /// Within this class only None and ICSharpLib are ever assigned; the other members are
        /// never chosen here.
        /// </summary>
        internal enum ZipCompressionAssembly
        {
            NotInitialized,
            None,
            Java,
            ICSharpLib,
            GZip
        }
        static ZipCompressionAssembly m_ZipType;
        internal static ZipCompressionAssembly ZipType
        {
            get
            {
                DetectCompressionMethod();
                return m_ZipType;
            }
        }
        /// <summary>
        /// m_ZipType is set to None before the probe, so a failed load is not retried on later
        /// calls.
        /// </summary>
        internal static void DetectCompressionMethod()
        {
            if (m_ZipType != ZipCompressionAssembly.NotInitialized)
                return;
            try
            {
                m_ZipType = ZipCompressionAssembly.None;
                // ICSharpLib erkennen
                System.Reflection.Assembly zipAssembly = AssemblyLoader("ICSharpCode.SharpZipLib");
                if (zipAssembly != null)
                {
                    m_ZipType = ZipCompressionAssembly.ICSharpLib;
                }
                zipAssembly = null;
            }
            catch (System.Exception ex)
            {
                log4net.l.log.Debug(ex);
            }
        }

        /// <summary>
        /// Only FileNotFoundException is swallowed. Any other load error reaches the catch in
        /// DetectCompressionMethod, is logged at Debug level, and leaves the type at None.
        /// </summary>
        private static System.Reflection.Assembly AssemblyLoader(string LoadedAssemblyName)
        {
            try
            {
                // try to load usual dll
                return System.Reflection.Assembly.Load(LoadedAssemblyName);
            }
            catch (System.IO.FileNotFoundException)
            {
                // ignore, if not found
            }
            return null;
        }

        internal static byte[] Compress(byte[] s)
        {
            DetectCompressionMethod();
            switch (m_ZipType)
            {
                case ZipCompressionAssembly.ICSharpLib:
                    return CompressWithSharpZipLib(s);
                default:
                    return s;
            }
        }

        internal static byte[] Decompress(byte[] s)
        {
            DetectCompressionMethod();
            switch (m_ZipType)
            {
                case ZipCompressionAssembly.ICSharpLib:
                    return DecompressWithSharpZipLib(s);
                default:
                    return s;
            }
        }
        /// <summary>
        /// Inflates in 1024-byte chunks until the stream ends. If Inflate produces nothing before
        /// that, the loop stops and returns whatever was decoded so far.
        /// </summary>
        static byte[] DecompressWithSharpZipLib(byte[] s)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // Uses the library's default header mode, which matches the Deflater built in
                // CompressWithSharpZipLib.
                var zip = new ICSharpCode.SharpZipLib.Zip.Compression.Inflater();

                zip.SetInput(s);

                // Should  never grow
                var buffer = new byte[1024];

                while (!zip.IsFinished)
                {
                    int len = zip.Inflate(buffer);
                    outStream.Write(buffer, 0, len);
                    if (len == 0)
                    {
                        // Something is wrong with the input data
                        break;
                    }
                }

                return outStream.ToArray();
            }
        }
        /// <summary>
        /// Finish is called before the loop so Deflate emits all output, including the trailer, and
        /// IsFinished can become true.
        /// </summary>
        static byte[] CompressWithSharpZipLib(byte[] s)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                var zip = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(ICSharpCode.SharpZipLib.Zip.Compression.Deflater.DEFAULT_COMPRESSION);

                zip.SetInput(s);
                zip.Finish();

                var buffer = new byte[1024];

                while (!zip.IsFinished)
                {
                    int len = zip.Deflate(buffer);
                    outStream.Write(buffer, 0, len);
                    if (len == 0)
                    {
                        // Something is wrong with the input data
                        break;
                    }
                }

                return outStream.ToArray();
            }
        }
    }
}
