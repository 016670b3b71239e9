// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the client
// PCs connected to the server, each with the program's process and its current patient.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;

    /// <summary>A client connected to the business server.</summary>
    public class ConnectedPcClientInfo
    {
        private int _patientId = -1;

        /// <summary>The client API of the connection, when it is one of this process.</summary>
        internal BusinessAPI Client;

        public string ComputerName { get; set; }

        public string IpAddress { get; set; }

        public int ProcessId { get; set; }

        /// <summary>The id of the client's current patient; -1 when it has none.</summary>
        public int PatientId
        {
            get { return Client == null ? _patientId : Client.ConnectedPatientId; }
            set { _patientId = value; }
        }
    }

    public partial class BusinessAPI
    {
        private ConnectedPcClientInfo _connection;

        internal int ConnectedPatientId
        {
            get { return NoahServer.Instance.Patients.Any(p => p.ID == _currentPatientID) ? _currentPatientID : -1; }
        }

        /// <summary>Records this client as connected to the server; Initialize calls it once connected.</summary>
        internal void AddConnectedClient()
        {
            lock (NoahServer.Instance)
            {
                _connection = new ConnectedPcClientInfo { Client = this, ComputerName = Environment.MachineName, IpAddress = IPAddress.Loopback.ToString(), ProcessId = Process.GetCurrentProcess().Id };
                NoahServer.Instance.ConnectedClients.Add(_connection);
            }
        }

        /// <summary>Takes this client off the server's connected clients; Dispose calls it.</summary>
        internal void RemoveConnectedClient()
        {
            lock (NoahServer.Instance)
            {
                NoahServer.Instance.ConnectedClients.Remove(_connection);
                _connection = null;
            }
        }

        /// <summary>The clients connected to the server now, with their current patients.</summary>
        public List<ConnectedPcClientInfo> GetListOfConnectedPcClients()
        {
            lock (NoahServer.Instance)
            {
                return NoahServer.Instance.ConnectedClients.Select(c => new ConnectedPcClientInfo { ComputerName = c.ComputerName, IpAddress = c.IpAddress, ProcessId = c.ProcessId, PatientId = c.PatientId }).ToList();
            }
        }
    }
}
