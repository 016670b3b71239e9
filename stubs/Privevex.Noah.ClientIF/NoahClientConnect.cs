// Stand-in for Privevex.Noah.ClientIF.NoahClientConnect, the connection of an application to the local
// Noah client service (a host program not in the files). The service runs in process: it keeps the
// connected instances in memory and its registrations in a file (see NoahClient.cs); the current
// patient of this machine's client it has from the in-process business server stand-in.
namespace Privevex.Noah.ClientIF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NoahSystemCS_SharedLib;
    using Privevex.Noah.BusinessAPI;

    public class NoahClientConnect
    {
        private static readonly Dictionary<int, NoahAppType> connected = new Dictionary<int, NoahAppType>();
        private static int lastInstanceID;

        /// <summary>Connects an application of the given type; instanceID identifies it in every call.</summary>
        public INoahClient Connect(object callback, NoahAppType appType, out int instanceID)
        {
            lock (connected)
            {
                instanceID = ++lastInstanceID;
                connected[instanceID] = appType;
            }
            return new NoahClient();
        }

        public void Disconnect(int instanceID)
        {
            lock (connected)
                connected.Remove(instanceID);
        }

        /// <summary>
        /// The current patient of the Noah client on this machine, read from the service's data without
        /// connecting to it: the client of this machine that the business server lists with a patient.
        /// patientID -1 and empty texts when there is none; this stand-in keeps no patient index (0) and
        /// shows no error (errorShown null).
        /// </summary>
        public void GetNoahClientDataNoConnectCall(out int patientID, out string dateOfBirth, out int patientIndex, out string patientName, out string patientInformation, bool showError, out bool? errorShown)
        {
            Noah4Patient patient = null;
            lock (NoahServer.Instance)
            {
                ConnectedPcClientInfo client = NoahServer.Instance.ConnectedClients.FirstOrDefault(c => c.ComputerName == Environment.MachineName && c.PatientId > -1);
                if (client != null)
                    patient = NoahServer.Instance.Patients.FirstOrDefault(p => p.ID == client.PatientId);
            }
            patientID = patient == null ? -1 : patient.ID;
            dateOfBirth = patient == null ? string.Empty : patient.BirthDate.ToShortDateString();
            patientIndex = 0;
            patientName = patient == null ? string.Empty : patient.FirstName + " " + patient.LastName;
            patientInformation = patient == null ? string.Empty : patient.PatientNo;
            errorShown = null;
        }

        internal static bool IsConnected(int instanceID)
        {
            lock (connected)
                return connected.ContainsKey(instanceID);
        }
    }
}
