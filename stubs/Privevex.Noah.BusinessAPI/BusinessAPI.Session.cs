// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// connection of a program to the server and its licence. The licence server is not in the files;
// its stand-in refuses every licence, so Initialize always ends in the licence refusal.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using NoahDataInterfaces;

    /// <summary>The kind of program that connects to the business server.</summary>
    [Flags]
    public enum NoahAppType
    {
        NoahClient = 1,
        NoahCaT = 2,
        PatientManager = 4,
        NoahConfiguration = 8,
        NoahMessagePlugin = 16
    }

    /// <summary>The calls that the business server makes back to a connected program.</summary>
    public interface IBSCallBack
    {
        bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID);
        bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID);
        bool Login(out int UserID);
        void CloseAllWindows();
    }

    /// <summary>The licence of the Noah system, as the licence server gives it.</summary>
    public class LicenseInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string SerialNumber { get; set; }
        public short LicenseType { get; set; }
        public int DaysLeft { get; set; }
        public bool Blacklisted { get; set; }
    }

    public partial class BusinessAPI : IDisposable
    {
        /// <summary>Connects a program that runs beside the server (serverName null: this machine).</summary>
        public void Initialize(string serverName, NoahAppType appType)
        {
            Initialize(serverName, null, null, appType);
        }

        /// <summary>
        /// Connects to the business server at serverName:portNo. The licence is checked first;
        /// the licence server stand-in refuses it, so no connection is made.
        /// </summary>
        public void Initialize(string serverName, int? portNo, IBSCallBack bsCallBack, NoahAppType appType)
        {
            ServerLocation = string.IsNullOrEmpty(serverName) ? "localhost" : serverName;
            throw new NoahException(NoahExceptionType.NOAH_E_NS_INVALID_LICENCE, "The licence server refused the licence of this Noah system.");
        }

        /// <summary>The licence: none, as the licence server stand-in grants none.</summary>
        public LicenseInfo LicenseInfo
        {
            get { return new LicenseInfo(); }
        }

        /// <summary>Ends the connection: the client is no longer among the server's connected clients.</summary>
        public void Dispose()
        {
            RemoveConnectedClient();
        }
    }
}
