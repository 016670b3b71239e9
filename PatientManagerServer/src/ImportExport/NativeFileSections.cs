using System;
using System.Runtime.InteropServices;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// The first blob of an NHA file: where its patient directory, its user list and its misc section start.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential)]
    public struct RootSection
    {
        public int PatientDirectoryOffset;
        public int UserOffset;
        public int MicsOffset;
    }

    /// <summary>
    /// The first blob of an NHAX file: its magic number, then where its patient directory, its user list and its misc section start.
    /// </summary>
    [Serializable()]
    [StructLayout(LayoutKind.Sequential)]
    public struct RootxSection
    {
        public Int64 MagicNumber;
        public Int64 PatientDirectoryOffset;
        public Int64 UserOffset;
        public Int64 MicsOffset;
    }

    /// <summary>
    /// How a patient of an import file is taken in: as a new patient, in place of the patient given by id, or merged into it.
    /// </summary>
    public enum NativeImportOptions
    {
        New,
        Replace,
        Merge
    }
}

// PatientsDataXML imports this namespace; nothing of it is used.
namespace NoahSystemCS_SharedLib.Patients
{
}

// Patient4XML imports this namespace; nothing of it is used.
namespace Privevex.Noah.ShareLib.Xml
{
}
