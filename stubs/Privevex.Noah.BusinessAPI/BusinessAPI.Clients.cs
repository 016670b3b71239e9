// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the client
// PCs connected to the server, each with the program's process and its current patient.
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>A client connected to the business server.</summary>
    public class ConnectedPcClientInfo
    {
        public string ComputerName { get; set; }

        public string IpAddress { get; set; }

        public int ProcessId { get; set; }

        /// <summary>The id of the client's current patient; -1 when it has none.</summary>
        public int PatientId { get; set; } = -1;
    }

    public partial class BusinessAPI
    {
        /// <summary>The clients connected to the server now, with their current patients.</summary>
        public List<ConnectedPcClientInfo> GetListOfConnectedPcClients()
        {
            CheckConnected();
            lock (NoahServer.Instance)
            {
                return NoahServer.Instance.ConnectedClients.Select(c => new ConnectedPcClientInfo { ComputerName = c.ComputerName, IpAddress = c.IpAddress, ProcessId = c.ProcessId, PatientId = c.PatientId }).ToList();
            }
        }
    }
}
