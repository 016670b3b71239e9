// Stand-in for the business server: the clients connected to it, and the change of the patient-numbering
// setting (AutomaticPatientNumbering: true numbers new patients automatically; read in NoahServer.Configuration.cs).
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        /// <summary>The clients connected to the server, in the order they connected.</summary>
        public readonly List<ConnectedPcClientInfo> ConnectedClients = new List<ConnectedPcClientInfo>();

        partial void AddClientCommands()
        {
            Add(Noah4SystemCommandEnum.PutPatientNumbering, data => AutomaticPatientNumbering = (bool)data);
        }
    }
}
