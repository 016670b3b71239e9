using System;
using System.Runtime.InteropServices;

namespace CommonControlsLibrary.Implementation
{
    /// <summary>
    /// The Windows shell's dialog for choosing a computer of the network.
    /// </summary>
    public static class BrowseForServer
    {
        private const int CSIDL_NETWORK = 0x12;
        private const uint BIF_BROWSEFORCOMPUTER = 0x1000;
        private const int MAX_PATH = 260;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BROWSEINFO
        {
            public IntPtr hwndOwner;
            public IntPtr pidlRoot;
            public IntPtr pszDisplayName;
            public string lpszTitle;
            public uint ulFlags;
            public IntPtr lpfn;
            public IntPtr lParam;
            public int iImage;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHBrowseForFolder(ref BROWSEINFO browseInfo);

        [DllImport("shell32.dll")]
        private static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int folder, out IntPtr pidl);

        [DllImport("ole32.dll")]
        private static extern void CoTaskMemFree(IntPtr pv);

        /// <summary>
        /// Shows the dialog with the title; the name of the computer chosen, or null when none was.
        /// </summary>
        public static string GetComputerName(string title)
        {
            IntPtr root;
            SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL_NETWORK, out root);
            IntPtr displayName = Marshal.AllocHGlobal(MAX_PATH * 2);
            try
            {
                BROWSEINFO browseInfo = new BROWSEINFO { pidlRoot = root, pszDisplayName = displayName, lpszTitle = title, ulFlags = BIF_BROWSEFORCOMPUTER };
                IntPtr pidl = SHBrowseForFolder(ref browseInfo);
                if (pidl == IntPtr.Zero)
                {
                    return null;
                }
                CoTaskMemFree(pidl);
                return Marshal.PtrToStringUni(displayName);
            }
            finally
            {
                Marshal.FreeHGlobal(displayName);
                CoTaskMemFree(root);
            }
        }
    }
}
