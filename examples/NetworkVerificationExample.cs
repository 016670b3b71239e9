/*
 * Prints whether any network is available, each client adapter's name, IP address and status, and
 * whether the given server can be reached.
 */
using System;
using NoahNetworkVerification;

namespace Examples
{
    /// <summary>014: the network adapters and whether the business server answers on its port.</summary>
    public static class NetworkVerificationExample
    {
        public static void Run(string server)
        {
            NetworkTest test = new NetworkTest();
            Console.WriteLine("Network available: " + test.isAnyNetworkAvailable());
            foreach (NoahNetworkInterface adapter in test.GetNetworkInfoforClient())
            {
                Console.WriteLine("{0}: {1} {2}", adapter.Name, adapter.Ipaddress, adapter.OperationalStatus);
            }
            Console.WriteLine("Server {0} connectable: {1}", server, test.IsNoahServerConnectable(server));
        }
    }
}
