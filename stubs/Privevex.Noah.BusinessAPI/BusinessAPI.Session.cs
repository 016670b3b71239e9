// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// connection of a program to the server and its licence. The licence server is not in the files;
// its stand-in refuses every licence, so Initialize always ends in the licence refusal, and a client
// refused so is not connected: the server answers it nothing afterwards.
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
        private bool _licenceRefused;

        /// <summary>Connects a program that runs beside the server (serverName null: this machine).</summary>
        public void Initialize(string serverName, NoahAppType appType)
        {
            Initialize(serverName, null, null, appType);
        }

        /// <summary>
        /// Connects to the business server at serverName:portNo. The licence is checked first;
        /// the licence server stand-in refuses it, so no connection is made and the server answers
        /// this client nothing afterwards.
        /// </summary>
        public void Initialize(string serverName, int? portNo, IBSCallBack bsCallBack, NoahAppType appType)
        {
            ServerLocation = string.IsNullOrEmpty(serverName) ? "localhost" : serverName;
            _licenceRefused = true;
            throw new NoahException(NoahExceptionType.NOAH_E_NS_INVALID_LICENCE, "The licence server refused the licence of this Noah system.");
        }

        /// <summary>The licence: none, as the licence server stand-in grants none.</summary>
        public LicenseInfo LicenseInfo
        {
            get { return new LicenseInfo(); }
        }

        /// <summary>Fails a call to the server from a client whose licence was refused, as for one never connected.</summary>
        private void CheckConnected()
        {
            if (_licenceRefused)
            {
                throw new InvalidOperationException("Not connected to the business server: the licence was refused");
            }
        }

        /// <summary>Ends the connection; the in-process server holds nothing for it.</summary>
        public void Dispose()
        {
        }
    }
}
