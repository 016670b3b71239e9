// Stand-in for Privevex.Noah.ClientIF.NoahClientConnect, the connection of an application to the local
// Noah client service (a host program not in the files). The service runs in process: it keeps the
// connected instances in memory and its registrations in a file (see NoahClient.cs).
namespace Privevex.Noah.ClientIF
{
    using System.Collections.Generic;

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

        internal static bool IsConnected(int instanceID)
        {
            lock (connected)
                return connected.ContainsKey(instanceID);
        }
    }
}
