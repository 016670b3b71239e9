using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Interop;

namespace System.Drawing.IconLib
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    [Author("Doe, Jane")]
    internal struct BITMAPINFO
    {
        public BITMAPINFOHEADER icHeader;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public RGBQUAD[] icColors;
    }

    [Author("Doe, Jane")]
    internal enum HeaderSignatures
    {
        IMAGE_DOS_SIGNATURE = 0x5A4D,     // MZ
        IMAGE_OS2_SIGNATURE = 0x454E,     // NE
        IMAGE_NT_SIGNATURE = 0x00004550	  // PE00
    }

    ///<summary>
    ///Format of Image.
    ///</summary>
    [Author("Doe, Jane")]
    public enum IconImageFormat
    {
        ///<summary>
        ///Image with Bitmap Format.
        ///</summary>
        BMP = 0,
        ///<summary>
        ///Image with PNG Format.
        ///</summary>
        PNG = 5,
        ///<summary>
        ///UNKNOWN Format.
        ///</summary>
        UNKNOWN = 255
    }

    [Author("Doe, Jane")]
    internal enum LoadLibraryFlags
    {
        DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
        LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
        LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008,
        LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010
    }

    /// <summary>
    /// Format of the Multiple Icon File.
    /// </summary>
    [Author("Doe, Jane")]
    public enum MultiIconFormat
    {
        /// <summary>
        /// Icon Format.
        /// </summary>
        ICO = 1,
        /// <summary>
        /// Icon Library format.
        /// </summary>
        ICL = 2,
        /// <summary>
        /// Microsoft Portable Executable format (library type).
        /// </summary>
        DLL = 3,
        /// <summary>
        /// Microsoft Portable Executable format (applications).
        /// </summary>
        EXE = 4,
        /// <summary>
        /// Microsoft Portable Executable format (Object Control format)
        /// </summary>
        OCX = 5,
        /// <summary>
        /// Microsoft Portable Executable format (Control Panel format)
        /// </summary>
        CPL = 6,
        /// <summary>
        /// Source Icon format.
        /// </summary>
        SRC = 7
    }
}
