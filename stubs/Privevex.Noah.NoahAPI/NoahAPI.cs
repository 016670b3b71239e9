// Stand-in for Privevex.Noah.NoahAPI, the business server's API for its extensions (the extension host
// and the running client are not in the files): an extension connects, finds patients by name in the
// business server's store (the in-process NoahServer), asks the running client to select a patient by
// its back-end system id and to start its GUI. The running client is kept here: the patient it was
// asked to select and whether its GUI is started.
namespace Privevex.Noah.NoahAPI
{
    using System;
    using System.Linq;
    using NoahSystemCS_SharedLib;
    using Privevex.Noah.BusinessAPI;

    /// <summary>A plug-in of the business server's extension host, which starts and stops it.</summary>
    public interface INoahExtension
    {
        void Start();
        void Stop();
    }

    public class NoahAPI
    {
        /// <summary>The patient the running client was asked to select; -1 for none.</summary>
        public static int SelectedPatientID = -1;

        /// <summary>Whether the running client's GUI is started.</summary>
        public static bool GUIStarted;

        private bool connected;

        public void NoahExtensionConnect(object callback, string extensionName, object extensionData)
        {
            connected = true;
        }

        public void Disconnect()
        {
            connected = false;
        }

        /// <summary>The back-end system ids of the patients with that first and last name.</summary>
        public string[] GetPatientByFirstLastName(string firstName, string lastName)
        {
            CheckConnected();
            lock (NoahServer.Instance)
            {
                return NoahServer.Instance.Patients
                    .Where(p => string.Equals(p.FirstName, firstName, StringComparison.OrdinalIgnoreCase)
                             && string.Equals(p.LastName, lastName, StringComparison.OrdinalIgnoreCase)
                             && !string.IsNullOrEmpty(p.BackEndSystemPatientId))
                    .Select(p => p.BackEndSystemPatientId).ToArray();
            }
        }

        /// <summary>Asks the running client to select the patient with that back-end system id; its id, or -1 if there is none.</summary>
        public int SetPatientByInfo(string backEndSystemPatientId)
        {
            CheckConnected();
            Noah4Patient patient;
            lock (NoahServer.Instance)
            {
                patient = NoahServer.Instance.Patients.FirstOrDefault(p => !string.IsNullOrEmpty(backEndSystemPatientId) && p.BackEndSystemPatientId == backEndSystemPatientId);
            }
            if (patient == null)
            {
                return -1;
            }
            SelectedPatientID = patient.ID;
            return patient.ID;
        }

        /// <summary>Starts the running client's GUI, unless it is started already; whether it is started.</summary>
        public bool StartsGUI()
        {
            CheckConnected();
            GUIStarted = true;
            return GUIStarted;
        }

        private void CheckConnected()
        {
            if (!connected)
            {
                throw new InvalidOperationException("Not connected to the business server");
            }
        }
    }
}
