/*
 * Provides shared code for a larger system: password hashing, default user roles, helper paths,
 * start-up system info, and many serializable data holders with the command, notification and
 * status enums that label them. Passwords are hashed in two ways. CreateClientHash gives an
 * unsalted SHA-512 digest. CreateServerHash salts and stretches a password with PBKDF2 into a
 * colon-separated record, which ValidatePassword later splits and recomputes. Util fills its
 * default roles once in its static constructor, before any of its members are first used. Commands
 * are wrapped in Noah4SystemCommand or Noah4EngineCommand, where the enum picks the operation and
 * an untyped object carries the payload.
 */
namespace NoahSystemCS_SharedLib
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Stateless static helpers: the server record format is built only by BuildServerPasswordHash
    /// and read only by SplitPasswordHash, so the two must change together.
    /// </summary>
    public class PasswordHash
    {
        /// <summary>
        /// Decimal integers and Base64 text never contain a colon, so splitting on it recovers
        /// exactly the four fields written.
        /// </summary>
        private const string Delimiter = ":";

        /// <summary>
        /// The client hash is a plain SHA512 hash of the password.
        /// </summary>
        public static string CreateClientHash(string password)
        {
            // SHA-512 yields 64 bytes, which encode to 88 Base64 characters; with no salt, the
            // same password always gives the same string. A null password makes
            // Encoding.UTF8.GetBytes throw ArgumentNullException, which is not caught here.
            SHA512Managed sHA512Managed = new SHA512Managed();
            return Convert.ToBase64String(sHA512Managed.ComputeHash(Encoding.UTF8.GetBytes(password)));
        }

        /// <summary>
        /// The record stores the version and the iteration count beside the salt and hash. Later
        /// changes to these settings therefore leave existing records verifiable, since
        /// ValidatePassword reads the stored values.
        /// </summary>
        public static string CreateServerHash(string password, int version = 1)
        {
            int nSaltBytes;
            int nHashBytes;
            int nIterations;

            // The provider is created before the version is checked, and the using block still
            // disposes it when an unsupported version throws.
            using (RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider())
            {

            switch (version)
            {
                case 1:
                    // 256 / 8 gives 32 bytes each for the salt and the derived hash.
                    nSaltBytes = 256 / 8;
                    nHashBytes = 256 / 8;
                    nIterations = 23456;
                    break;
                default:
                    // Version 1 is the only one accepted. Any other value, including the
                    // default-free call with 0, throws instead of producing a record.
                    throw new ArgumentOutOfRangeException("version");
            }

            byte[] salt = new byte[nSaltBytes];
            byte[] hash;

            // A fresh random salt per call means two hashes of the same password differ, so
            // records cannot be compared with each other directly.
            cryptoProvider.GetBytes(salt);

            hash = PBKDF2(password, salt, nIterations, nHashBytes);

            // The result has the shape "1:23456:" plus 44 Base64 characters for the 32-byte salt,
            // a colon, and 44 more for the 32-byte hash.
            return BuildServerPasswordHash(version, nIterations, salt, hash);
            }
        }

        /// <summary>
        /// Returns true only when the record parses, names version 1, and PBKDF2 over the given
        /// password reproduces the stored hash. Every other outcome, including exceptions, returns
        /// false.
        /// </summary>
        public static bool ValidatePassword(string password, string serverPasswordHash)
        {
            int version;
            int iterations;
            byte[] salt;
            byte[] hash;
            byte[] testHash;

            // Exceptions thrown by PBKDF2 are caught and turned into false rather than passed to
            // the caller. These include a null password, a salt shorter than eight bytes, and an
            // iteration count of zero or less.
            try
            {
                // A failed split leaves version at 0, which matches no case and falls through to
                // false.
                if (SplitPasswordHash(serverPasswordHash, out version, out iterations, out salt, out hash))
                {
                    switch (version)
                    {
                        case 1:
                            // The iteration count and the output length come from the record
                            // itself, not from the constants in CreateServerHash, so the record
                            // fully describes how to recompute it.
                            testHash = PBKDF2(password, salt, iterations, hash.Length);
                            // SequenceEqual compares length and every byte in order, so a
                            // truncated stored hash cannot match.
                            return hash.SequenceEqual(testHash);
                    }
                }
            }
            catch (Exception) { }

            return false;
        }

        private static string BuildServerPasswordHash(int version, int iterations, byte[] salt, byte[] hash)
        {
            return version + Delimiter + iterations + Delimiter +
                  Convert.ToBase64String(salt) + Delimiter +
                  Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Parses "version:iterations:salt:hash" back into its parts. It reports failure through
        /// the return value instead of throwing.
        /// </summary>
        private static bool SplitPasswordHash(string serverPasswordHash, out int version, out int iterations, out byte[] salt, out byte[] hash)
        {
            // Out parameters must be assigned on every path. On failure the caller therefore sees
            // version 0 and empty arrays.
            version = 0;
            iterations = 0;
            salt = new byte[0];
            hash = new byte[0];

            try
            {
                // Delimiter.ToArray turns the string into a one-character array for Split. With
                // fewer than four segments, indexing throws and the method returns false; any
                // segments past the fourth are ignored.
                string[] segments = serverPasswordHash.Split(Delimiter.ToArray());
                // A non-numeric version or iteration field, invalid Base64, or a null record all
                // throw here and end in the catch, which returns false.
                version = int.Parse(segments[0]);
                iterations = int.Parse(segments[1]);
                salt = Convert.FromBase64String(segments[2]);
                hash = Convert.FromBase64String(segments[3]);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// This Rfc2898DeriveBytes constructor uses HMAC-SHA1. The IterationCount is set in the
        /// initializer before GetBytes runs, and changing either the algorithm or the count would
        /// stop existing records from validating.
        /// </summary>
        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt) { IterationCount = iterations })
                return pbkdf2.GetBytes(outputBytes);
        }
    }
}
namespace NoahDataInterfacesExt
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Represents a cfg property.
    /// </summary>
    [Serializable()]
    public class CfgProperty
    {
        /// <summary>
        /// Binary serialization stores the private fields by name, so renaming m_Property or
        /// m_Value breaks reading data serialized earlier.
        /// </summary>
        public CfgProperty(string property, string value)
        {
            m_Property = property;
            m_Value = value;
        }

        string m_Property;
        string m_Value;

        public string Property
        {
            get { return m_Property; }
            set { this.m_Property = value; }
        }

        public string Value
        {
            get { return m_Value; }
            set { this.m_Value = value; }
        }
    }

    [Serializable()]
    public class CfgScopeValues
    {
        string m_Scope;
        List<byte[]> m_ScopeValues;
        List<int> m_Ids;
        List<DateTime> m_LastMods;

        /// <summary>
        /// Keeps the caller's list references rather than copies, so later edits by the caller show
        /// through. Nothing checks for null lists or that the lists have equal lengths.
        /// </summary>
        public CfgScopeValues(string scope, List<byte[]> values, List<int> ids, List<DateTime> lastMods)
        {
            m_Scope = scope;
            m_ScopeValues = values;
            m_Ids = ids;
            m_LastMods = lastMods;
        }

        public string Scope
        {
            get { return m_Scope; }
            set { this.m_Scope = value; }
        }

        /// <summary>
        /// Returns the stored list itself, so callers can change its contents in place.
        /// </summary>
        public List<byte[]> Values
        {
            get { return m_ScopeValues; }
            set { this.m_ScopeValues = value; }
        }

        public List<int> Ids
        {
            get { return m_Ids; }
            set { this.m_Ids = value; }
        }

        public List<DateTime> LastModificationDateTime
        {
            get { return m_LastMods; }
            set { this.m_LastMods = value; }
        }
    }
}
namespace NoahSystemCS_SharedLib
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    /// <summary>
    /// Values are implicit, 0 through 18 by position. Inserting or reordering members shifts every
    /// later value, and notifications serialized as integers would then read back as a different
    /// type.
    /// </summary>
    public enum Noah4NotificationTypeEnum
    {
        PatientAdded,
        PatientUpdated,
        PatientDeleted,
        UpdatePatientList,
        InitiateImport,
        NoahDbBackup,
        NoahCfgValuesAdded,
        LaunchConfigWizard,
        MessageAdded,
        MessageDeleted,
        MessageIssueResolved,
        ActionUpdated,
        DatabaseChanged,
        MessageNotResolved,
        HyperlinkUpdate_AddOrDelete,
        HyperlinkUpdate_Add,
        NewAcquisitionImported,
        NewExaminationImported,
        NewTreatmentImported
    }
    /// <summary>
    /// NoahSystemCS v4 next generation Noah
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Public and mutable. The static constructor fills it so that the array index equals the
        /// RoleID value: 0 for Administrator, 1 for Level1, 2 for Level2.
        /// </summary>
        public static Noah4UserRole[] DefaultUserRoles;
        /// <summary>
        /// Set to 8 by the static constructor. Noah4LoginSystemInf initializes its own
        /// DefaultUserID to 8 separately, so the two values are not linked.
        /// </summary>
        public static int DefaultUserID;

        static Noah4UserRole ReturnUserRole(RoleID ID, string RoleName, UserRights Rights)
        {
            Noah4UserRole r = new Noah4UserRole();
            r.RoleID = ID;
            r.Name = RoleName;
            r.Rights = Rights;
            return r;
        }

        /// <summary>
        /// Runs once, before the first access to any member of Util. The role array therefore never
        /// appears unfilled to callers.
        /// </summary>
        static Util()
        {
            DefaultUserID = 8;
            DefaultUserRoles = new Noah4UserRole[3];

            // UserRights.All is 4095, which covers every defined right bit. All three default
            // roles get an empty name.
            DefaultUserRoles[0] = ReturnUserRole(RoleID.Administrator, "", UserRights.All);
            // The bits for this role sum to 2 + 4 + 8 + 16 + 32 + 64 + 128 = 254.
            UserRights r = (UserRights.SetUserPassword |
                UserRights.ImpExpNativeNoahFormat |
                UserRights.ImpExpOtherFormat |
                UserRights.DeleteData |
                UserRights.PrintClientDemographicData |
                UserRights.ViewNoahRelatedActions |
                UserRights.PrintNoahRelatedActions);
            DefaultUserRoles[1] = ReturnUserRole(RoleID.Level1, "", r);
            // This is Level1's set without DeleteData, so 254 − 16 = 238.
            r = (UserRights.SetUserPassword |
                UserRights.ImpExpNativeNoahFormat |
                UserRights.ImpExpOtherFormat |
                UserRights.PrintClientDemographicData |
                UserRights.ViewNoahRelatedActions |
                UserRights.PrintNoahRelatedActions);
            DefaultUserRoles[2] = ReturnUserRole(RoleID.Level2, "", r);
        }

        /// <summary>
        /// Passes seven values by position, so they must follow the constructor's parameter order.
        /// Swapping two of the bool or int arguments would still compile. DefaultUserID is not
        /// carried across.
        /// </summary>
        public static CoreUtil.LoginSystemInf FromNoah4LoginSystemInf(Noah4LoginSystemInf n4lsi)
        {
            return new CoreUtil.LoginSystemInf(n4lsi.LoginSystemEnabled, n4lsi.LockAccountAfterBadAtempts, n4lsi.PasswordNeverExpires, n4lsi.PasswordExpiresAfter, n4lsi.ForcePasswordChange, n4lsi.PasswordReminder, n4lsi.ForceStrongPassword);
        }

        /// <summary>
        /// Copies the same seven fields back. DefaultUserID is not copied, so it keeps the field
        /// initializer's value of 8.
        /// </summary>
        public static Noah4LoginSystemInf ToNoah4LoginSystemInf(CoreUtil.LoginSystemInf lsi)
        {
            Noah4LoginSystemInf n4lsi = new Noah4LoginSystemInf();
            n4lsi.LoginSystemEnabled = lsi.LoginSystemEnabled;
            n4lsi.LockAccountAfterBadAtempts = lsi.LockAccountAfterBadAtempts;
            n4lsi.PasswordNeverExpires = lsi.PasswordNeverExpires;
            n4lsi.PasswordExpiresAfter = lsi.PasswordExpiresAfter;
            n4lsi.ForcePasswordChange = lsi.ForcePasswordChange;
            n4lsi.PasswordReminder = lsi.PasswordReminder;
            n4lsi.ForceStrongPassword = lsi.ForceStrongPassword;
            return n4lsi;
        }

        /// <summary>
        /// The folder the Noah programs are installed in.
        /// </summary>
        public static string GetNoah4InstallationPath()
        {
            // Returns the base directory of the current application domain, which is the running
            // program's folder rather than a fixed install location.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The lines that a program logs at its start: the product, the program, its version and folder,
        /// the operating system, the runtime and the machine.
        /// </summary>
        public static string[] GetSystemInfo(string productName)
        {
            // GetEntryAssembly can return null, for example when called from unmanaged code.
            // Falling back to the executing assembly then reports this library's name and version
            // instead.
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly();
            // Returns six lines in a fixed order, with productName first exactly as passed.
            return new[]
            {
                productName,
                "Program: " + entry.GetName().Name + " " + entry.GetName().Version,
                "Folder: " + GetNoah4InstallationPath(),
                "Operating system: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64 bit)" : " (32 bit)"),
                "Runtime: " + Environment.Version,
                "Machine: " + Environment.MachineName + ", processors: " + Environment.ProcessorCount + ", user: " + Environment.UserName
            };
        }

        /// <summary>
        /// The licence upgrade utility, installed beside the Noah programs.
        /// </summary>
        public static string GetNoahLicenseUpgradePath()
        {
            // Only builds the path; it does not check whether the file exists.
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NoahLicenseUpgradeUtility.exe");
        }

    }//end of class Util

    /// <summary>
    /// Every member has an explicit number, from 0 to 111 with no gaps. Commands serialize as these
    /// integers, so existing numbers must not change and new commands need unused ones.
    /// </summary>
    public enum Noah4SystemCommandEnum
    {
        //security
        ValidateUser = 0,
        IsLoginSystemEnabled = 1,
        GetUsers = 2,
        GetUser = 3,
        DeleteUser = 4,
        PutUser = 5,
        GetRoles = 6,
        GetDefaultRoles = 7,
        GetRole = 8,
        GetRoleFromUserID = 9,
        PutRole = 10,
        //patients
        GetPatients = 11,
        GetPatientsCount = 12, 
        GetPatient = 13,
        PutPatient = 14,
        DeletePatient = 15,
        GetPatientComment = 16,
        PutPatientComment = 17,
        //database
        GetDatabaseProperties = 18,
        //cfgdata
        DeleteConfigurationData = 19,
        DeleteConfigurationDatabyScope = 20,
        GetConfigurationData = 21,
        PutConfigurationData = 22,
        PutConfigurationDataByPropertyValue = 23,
        //Config Objects
        GetConfigurationDataObjects = 24,
        //restore
        NotifyBackupToBeExecuted = 25,
        CreateCoreBackup = 26,
        CreateCFGBackup = 27,
        //realtime config objects
        GetAllConfigurationDataByScope = 28,
        DeleteConfigurationById = 29,
        UpdateConfigurrationDataById = 30,
        PutConfigurationdataByScope = 31,
        GetAllScopes = 32,
        CreateCalvetecBackup = 33,
        CheckDbSize = 34,
        CompactDB = 35,
		RepairDB = 36,
		RestoreDB = 37,
        NewDB = 38,
        CompactCalvetecDB = 39,
        RepairCalvetecDB = 40,
        //purge restore actions
        GetActionsForPatient = 41,
        GetPurgeRestoreActionsForPatient = 42,
        PurgeActions = 43,
        RestoreActions = 44,
        //login system
        SetLoginSystemInf = 45,
        GetLoginSystemInf = 46,
        //patient numbering
        GetPatientNumbering = 47,
        PutPatientNumbering = 48,
        CheckUniquepatientNo = 49,
        //advanced search
        AdvancedSearch = 50,
        //patts and actions
        GetNoah4SessionsForPatient = 51,
        GetNoah4ActionsForSession = 52,
        PutNoah4Action = 53,
        GetPutNoah4Session = 54,
        GetNoah4ActionForImportMerge = 55,
        GetActionRefsForAction = 56,
        PutActionRefsForAction = 57,
        GetPatientComments = 58,
        GetPatientIdentifications = 59,
        PutPatientIdentification = 60,
        GetPatientModuleSetupData = 61,
        PutPatientModuleSetupData = 62,
        SendNotificationToAll = 63,
        GetActionManufacturers = 64,
        //jobs and advanced search
        CancelJob = 65,
        JobStatus = 66,
        FinishJob = 67,
        StartAdvancedSearchJob = 68,
        StartCoreBackupJob = 69,
        StartCompactDBJob = 70,
        StartRepairDBJob = 71,
        StartRestoreDBJob = 72,
        StartNewDBJob = 73,
        GetDatabaseInfo = 74,
        CompactCFGDB = 75,
        RepairCFGDB = 76,
        RestoreCFGDB = 77,
        NewCFGDB = 78,
        //async patient get/count
        GetPatientsAsync = 79,
        GetPatientsCountAsync = 80,
        //wsi
        GetPatientIdByBackEndSystemPatientId = 81,
        GetUserIdFromUserInitials = 82,
        IsResolveNeeded = 83,
        IsWSIEnabled = 84,
        GetPatientsToResolve = 85,
        UpdateResolvedPatientInWSI = 86,
        //dr
        GetPatientIdsByPatientFirstLastName = 87,
		// noah4 action get just remote action- special handling in db adapter impl
		GetNoah4Action = 88,
		WebExportNoah4Action = 89,
        GetWSIConfiguration = 90,
        GetCustomMetaDataAssembly = 91,
        //wsi update patient
        UpdatePatientIdBackEndSystemPatientId = 92,
        //module updates
        GetUnInstalledModulesDef = 93,
        CheckDuplicatePatient = 94,
        //messaging
        GetAllMessages = 95,
        GetActiveMessagesByMessageGroup = 96,
        GetMessage = 97,
        PutMessage = 98,
        DeleteMessage = 99,
        GetJournalActions = 100,
        GetPatientData = 101,
        PutPatientData = 102,
        GetCategoryByID=103,
        GetCategories=104,
        PutCategory= 105,
        GetCategoryReferenceBypatientId= 106,
        PutCategoryRefeence=107,
        DeleteCategory= 108,
        DeleteCategoryReference= 109,
        ResetBespid = 110,
        GetCategoryReferenceByCategoryId = 111
    }

    /// <summary>
    /// The implicit values run from None = 0 to WSILicense = 4.
    /// </summary>
    public enum NoahMessageGroupEnum
    {
        None = 0,
        DatabaseBackup,
        SoftwareUpdates,
        DatabaseSize,
        WSILicense
    }

    /// <summary>
    /// The implicit values are Critical = 1, Severe = 2 and Info = 3.
    /// </summary>
    public enum NoahMessageSeverityEnum
    {
        None = 0,
        Critical,
        Severe,
        Info
    }

    public enum DatabaseType
    {
        SQLServerExpress = 0,
        SQLCE = 1
    }

    /// <summary>
    /// Explicit values from 0 to 12. A field of this type left at its default reads as
    /// CompactFailed, because that member is 0.
    /// </summary>
    public enum Noah4DBBackupNotificationType
    {
        CompactFailed = 0,
        RepairFailed = 1,
        RestoreFailed = 2,
        BackupFailed = 3,
        NewDbFailed = 4,
        Undefined = 5,
        UnsufficentSpace = 6,
        Authentication = 7,
        FileNotFound = 8,
        PathToLong = 9,
        DestinationPathCouldBeResolved = 10,
        DirectoryNotFound = 11,
        IoError = 12
    }

    /// <summary>
    /// Data is typed as object, so binary serialization succeeds only if the object assigned to it
    /// is itself serializable. The auto-property Command is serialized through its
    /// compiler-generated backing field.
    /// </summary>
    [Serializable()]
    public class Noah4SystemCommand
    {
        public bool SkipSendEvent;
        public Noah4SystemCommandEnum Command { get; set; }
        public object Data;
    }//end of Noah4SystemCommand

    /// <summary>
    /// None is −1, and the implicit values after Administrator make Level1 = 1 and Level2 = 2.
    /// </summary>
    public enum RoleID
    {
        None = -1,
        Administrator = 0,
        Level1,
        Level2
    }

    /// <summary>
    /// Each right occupies one bit, from 1 to 2048. All equals 4095, the sum of those twelve bits,
    /// so a new right would also have to be added to All for All to include it.
    /// </summary>
    [Flags]
    public enum UserRights
    {
        None = 0,
        SetUserCnfOptions = 1,
        SetUserPassword = 2,
        ImpExpNativeNoahFormat = 4,
        ImpExpOtherFormat = 8,
        DeleteData = 16,
        PrintClientDemographicData = 32,
        ViewNoahRelatedActions = 64,
        PrintNoahRelatedActions = 128,
        InstUInstModules = 256,
        DBAdm = 512,
        SetupClientDemographicData = 1024,
        ViewActivityLogFile = 2048,
        All = 4095
    }//end of UserRights

    [Serializable]
    public class Noah4ValidateUser
    {
        public string UserName { get; set; }
        public int PasswordHashCode { get; set; }
        public bool ValidatePassword { get; set; }
        /// <summary>
        /// OptionalField lets binary deserialization read data written without this field, leaving
        /// it null in that case.
        /// </summary>
        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public string PasswordClientHash;
    }//end of Noah4ValidateUser

    [Serializable]
    public class Noah4LoginSystemReply
    {
        public bool LoginSystemEnabled;
        public int DefaultUserID;
    }//end of Noah4LoginSystemReply

    [Serializable]
    public class Noah4LoginSystemInf
    {
        public bool LoginSystemEnabled;
        public int LockAccountAfterBadAtempts;
        public bool PasswordNeverExpires;
        public int PasswordExpiresAfter;
        public bool ForcePasswordChange;
        public bool PasswordReminder;
        public bool ForceStrongPassword;
        /// <summary>
        /// Set on every newly constructed instance. Binary deserialization does not run field
        /// initializers, so a deserialized object takes this value from the stream instead.
        /// </summary>
        public int DefaultUserID = 8;
    }//end of Noah4LoginSystemInf

    [Serializable]
    public class Noah4User
    {
        public int ID;
        public string Initials;
        public string Password;
        public DateTime CreateDate;
        public string Name;
        public int Rights;
        public string UserName;
        public DateTime LastChangedPswd;
        public bool UserActive;
        public string BusinessSystemSigning;
        public string BusinessSystemUserID;
    }//end of Noah4User

    [Serializable]
    public class Noah4Message
    {
        public int ID;
        public DateTime ReportDateTime;
        public string MessageID;
        public string ShortMessageID;
        public int MessageGroup;
        public int Severity;
    }//end of Noah4Message

    [Serializable]
    public class Noah4UserRole
    {
        public RoleID RoleID;
        public string Name;
        public UserRights Rights;
    }//end of Noah4UserRole

    public class Constants
    {
        /// <summary>
        /// Each entry names a field of Noah4Patient. It is an instance field, so a Constants object
        /// is needed to read it, and readonly stops reassignment of the array but not edits to its
        /// elements.
        /// </summary>
        public readonly string[] PatientColumns=new string[]{"ID", "PatientGUID", "ActivePatient", "PatientNo", "FirstName", "LastName", "MiddleName", "Gender", "BirthDate", "Address1", "Address2", "Address3", "CreateDate", "UserID", "Salutation", "Zip", "City", "Country", "CreatedBy", "Title", "Province", "Country", "HomePhone", "WorkPhone", "SSNumber", "EMail", "Insurance1", "Insurance2", "Referral", "Physician", "MobilePhone", "Other1", "Other2", "BackEndSystemPatientId"};    
    }

    /// <summary>
    /// XmlSerializer writes each field under its short element name, not the field name. Renaming a
    /// field keeps the XML stable, but changing an element name stops earlier XML from reading back
    /// into that field.
    /// </summary>
    [Serializable]
    public class Noah4Patient
    {
        [System.Xml.Serialization.XmlElement("ID")]
        public int ID;
        [System.Xml.Serialization.XmlElement("AP")]
        public Int16 ActivePatient;
        [System.Xml.Serialization.XmlElement("PG")]
        public Guid PatientGUID;
        [System.Xml.Serialization.XmlElement("CN")]
        public string PatientNo; // patient number - not unique within the database
        [System.Xml.Serialization.XmlElement("FN")]
        public string FirstName;
        [System.Xml.Serialization.XmlElement("LN")]
        public string LastName;
        [System.Xml.Serialization.XmlElement("MN")]
        public string MiddleName;
        [System.Xml.Serialization.XmlElement("GE")]
        public short Gender;
        [System.Xml.Serialization.XmlElement("BD")]
        public DateTime BirthDate;
        [System.Xml.Serialization.XmlElement("A1")]
        public string Address1;
        [System.Xml.Serialization.XmlElement("A2")]
        public string Address2;
        [System.Xml.Serialization.XmlElement("A3")]
        public string Address3;
        [System.Xml.Serialization.XmlElement("CD")]
        public DateTime CreateDate;
        [System.Xml.Serialization.XmlElement("UI")]
        public int UserID;
        [System.Xml.Serialization.XmlElement("SA")]
        public string Salutation;
        [System.Xml.Serialization.XmlElement("ZI")]
        public string Zip;
        [System.Xml.Serialization.XmlElement("CY")]
        public string City;
        [System.Xml.Serialization.XmlElement("CB")]
        public string CreatedBy;
        [System.Xml.Serialization.XmlElement("TI")]
        public string Title;
        [System.Xml.Serialization.XmlElement("PV")]
        public string Province;
        [System.Xml.Serialization.XmlElement("CO")]
        public string Country;
        [System.Xml.Serialization.XmlElement("PF")]
        public string HomePhone;
        [System.Xml.Serialization.XmlElement("WP")]
        public string WorkPhone;
        [System.Xml.Serialization.XmlElement("SS")]
        public string SSNumber;
        [System.Xml.Serialization.XmlElement("EM")]
        public string EMail;
        [System.Xml.Serialization.XmlElement("INS1")]
        public string Insurance1;
        [System.Xml.Serialization.XmlElement("INS2")]
        public string Insurance2;        
        [System.Xml.Serialization.XmlElement("REFAL")]
        public string Referral;
        [System.Xml.Serialization.XmlElement("PHY")]
        public string Physician;
        [System.Xml.Serialization.XmlElement("MP")]
        public string MobilePhone;
        [System.Xml.Serialization.XmlElement("O1")]
        public string Other1;
        [System.Xml.Serialization.XmlElement("O2")]
        public string Other2;
        [System.Xml.Serialization.XmlElement("BESPI")]
        public string BackEndSystemPatientId;
    }//end of Noah4Patient

    [Serializable]
    public class SortColumn
    {
        public string Column;
        public bool SortDesc;
    }

    [Serializable]
    public class SearchColumn
    {
        public string Column;
        public string SearchString;
    }

    [Serializable]
    public class Noah4GetPatients
    {
        /// <summary>
        /// Holds the options for a patient list request in one object, which is sent as the payload
        /// of a patient command.
        /// </summary>
        public string[] Columns;
        public SortColumn[] SortColumns;
		public SearchColumn Search;
        public int[] InIDs;
        public int PageSize;
        public int Page; // 0 based meaning return all
        public bool SortByRecentActionActivity;
        public int UserID;
    }

    [Serializable]
    public class Noah4PatientComment
    {
        public int PatientID;
        public int Format;
        public byte[] Comment;
    }//end of Noah4PatientComment

    [Serializable]
    public class Noah4PatientData
    {
        public int PatientID;
        public int DataType;
        public byte[] Data;
    }//end of Noah4PatientData

    [Serializable]
    public class Noah4PatientActions
    {
        public int PatientID;
        public string DataTypes;
        public Noah4Action[] Actions;
    }//end of Noah4PatientActions

    [Serializable]
    public class Noah4ConfigurationData
    {
        public string Scope;
        public byte[] ScopeValues;
    }//end of Noah4ConfigurationData

    [Serializable]
    public class Noah4ConfigurationDataByPropertyValue
    {
        public string Scope;
        public string Property;
        public string Value;
    }

    [Serializable]
    public class Noah4Session
    {
        public int ID;
        public int PatientID;
        public DateTime CreateDate;
    }//end of Noah4Session

    [Serializable]
    public class Noah4WSIPatientActions
    {
        public int WSIDbId;
        public Noah4Patient Noah4Patient;
        public Noah4Action[] Noah4Actions;
        public byte[] FullPatientImport;
    }

    [Serializable]
    public class Noah4Action
    {
        public int ID;
        public DateTime CreateDate;
        public int SessionID;
        public int UserID;
        public string UserInitials;
        public int ModuleID;
        public string Description;
        public Int16 DeviceType;
        public Int16 DataTypeCode;
        public Int16 DataFmtStd;
        public Int16 DataFmtExt;
        public DateTime LastModifiedDate;
        public byte[] PublicBlob;
        public byte[] PrivateBlob;
        public bool Removed;
        public bool Hidden;
        public DateTime ActionGroup;
        // mean for db must get the file from owing module
        public bool IsArchived;
    }//end of Noah4Action

    [Serializable]
    public class Noah4Module
    {
        /// <summary>
        /// Noah module number
        /// </summary>
        public int ModuleId;
        /// <summary>
        /// Module name - the name of the file module.dll 
        /// </summary>
        public string Name;
        /// <summary>
        /// Noah module build
        /// </summary>
        public string BuildNo;
        /// <summary>
        /// file name
        /// </summary>
        public string FileName;
    }//end of Noah4Module

    [Serializable]
    public class Noah4ActionRefs
    {
        public int ActionID;
        public int[] ActionRefs;
    }
        
    [Serializable]
    public class Noah4ConfigData
    {
        public string DataType;
        public int Key1;
        public int Key2;
        public byte[] Data;
    }

    [Serializable]
    public class Noah4PatientModuleSetupData
    {
        public int PatientID;
        public int ModuleID;
        public byte[] SetupData;
    }

    [Serializable]
    public class Noah4PatientIdentification
    {
        public int PatientID;
        public int ManufactureID;
        public string IdentificationData;
    }

    /// <summary>
    /// One flat shape serves every notification type, and fields that a notification does not set
    /// keep their defaults: 0 for the ints, null for Command, and CompactFailed for
    /// DbNotificationType.
    /// </summary>
    [Serializable]
    public class Noah4Notification
    {
        public Noah4NotificationTypeEnum NotificationType;
        public int UserID;
        public int PatientID;
        public int SessionID;
        public int ActionID;
        public int MessageID;
        public string Command;
        public Noah4DBBackupNotificationType DbNotificationType;
    }

    [Serializable]
    public class Noah4DatabaseInfo
    {
        public string ServerInstanceName; // SQLServer Only
        /// <summary>
        /// A default instance reports SQLServerExpress, since that member is 0.
        /// </summary>
        public DatabaseType ServerType;
        public string ProductVersion; // SQLServer instance prodcut version
        public string DBName;
        public int NoahDBVersion; // the version that the database was created with
        public DateTime LastBackup;
        /// <summary>
        /// SQLServer DBSize from sp_help?
        /// CE DBSize as return by GetDatabase
        /// </summary>
        public ulong DBSize;
        /// <summary>
        /// SQLServer used space from DBCC SHOWCONTIG?
        /// CE total free from GetDatabase
        /// </summary>
        public ulong DBUnallocatedSize; // SQLServer used space from DBCC SHOWCONTIG?, CE free space from GetDatabase
        /// <summary>
        /// SQLServer Database Max Size (if restricted)
        /// CE Max size of database
        /// </summary>
        public ulong DBMaxSize; // SQLServer Database Max Size (if restricted), CE max size of database
        public ulong DBMaxFreeSize; // SQLServer (Max size - used size), CE (Max size - (DBSize - Free size))
        /// <summary>
        /// SQLServer the sql data drive size -> does not apply to CE
        /// </summary>
        public ulong DiskSize; // SQLServer the sql data drive size -> does not apply to CE
        /// <summary>
        /// SQLServer free space available on drive -> does not apply to CE
        /// </summary>
        public ulong FreeDiskSize; // SQLServer free space available on drive -> does not apply to CE
    }//end of Noah4DatabaseInfo

    [Serializable]
    public class Noah4WebExportNoah4Action
    {
        public int PatientID { get; set; }
        public int[] ActionIDs { get; set; }
        public string NoahUserID { get; set; }
        public string BusinessSystemUserID { get; set; }
        public byte[] customwebdata { get; set; }
    }

    [Serializable]
    public class Noah4WSIConfiguration
    {
        public bool IsAutomaticTransmissionEnabled { get; set; }
        public bool IsManuelTransmissionEnabled { get; set; }
        // integers that are 0 (FALSE) not supported for transmission
        // and 1 (TRUE) supported for transmission
        public int[] ValidExportDataTypeCodes { get; set; }
        public string CustomMetaDataAssemblyName { get; set; }
        public string CustomMetaDataControlName { get; set; }
        public string CustomMetadataAssemblyVersion { get; set; }
    }

    [Serializable]
    public class Noah4UpdatePatientIdBackEndSystemPatientId
    {
        public int PatientID { get; set; }
        public string BackEndSystemPatientID { get; set; }
    }//end of Noah4UpdatePatientIdBackEndSystemPatientId

    [Serializable]
    public class Noah4Category
    {
        public int id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int Order { get; set; }
    }
    [Serializable]
    public class Noah4CategoryReference
    {
        public int PatientId { get; set; }
        public int CategoryId { get; set; }
    }
    /// <summary>
    /// Reuses several names from Noah4SystemCommandEnum with different numbers. For example,
    /// GetDatabaseInfo is 14 here but 74 there, so casting one enum to the other through its
    /// integer picks an unrelated command.
    /// </summary>
    public enum Noah4EngineCommandEnum
    {
        //cfgdata
        DeleteConfigurationData = 0,
        DeleteConfigurationDatabyScope = 1,
        GetConfigurationData = 2,
        PutConfigurationData = 3,
        PutConfigurationDataByPropertyValue = 4,
        //Config Objects
        GetConfigurationDataObjects = 5,
        //realtime config objects
        GetAllConfigurationDataByScope = 6,
        DeleteConfigurationById = 7,
        UpdateConfigurrationDataById = 8,
        PutConfigurationdataByScope = 9,
        InstallNoah4UpdateService = 10,
        GetNumberOfChuncksFromFile = 11,
        GetChunckFromFile = 12,
        GetCollectComand = 13,
        GetDatabaseInfo = 14,
        CreateCFGBackup = 15,
        CompactCFGDB = 16,
        RepairCFGDB = 17,
        RestoreCFGDB = 18,
        NewCFGDB = 19
    }

    /// <summary>
    /// Has the same shape as Noah4SystemCommand but is a distinct type, so it cannot be passed
    /// where the other is expected.
    /// </summary>
    [Serializable]
    public class Noah4EngineCommand
    {
        public bool SkipSendEvent;
        public Noah4EngineCommandEnum Command { get; set; }
        public object Data;
    }//end of Noah4EngineCommand
}
