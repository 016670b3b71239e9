// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI).
// The business server is not in the files: this stand-in answers in process, with only the
// members that the project's code calls.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Net.Sockets;
    using NoahSystemCS_SharedLib;

    public partial class BusinessAPI
    {
        /// <summary>
        /// Sends a Noah4SystemCommand to the business server; data comes back as the server's reply.
        /// </summary>
        public void HandleNoahDataWrapper(ref object data)
        {
            CheckConnected();
            data = NoahServer.Instance.Handle(data as Noah4SystemCommand);
        }

        /// <summary>
        /// True when something accepts a TCP connection at server:port within timeout milliseconds.
        /// </summary>
        public static bool CheckServerAvailabilityNoInitCall(string server, int port, int timeout)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    IAsyncResult connect = client.BeginConnect(server, port, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(timeout))
                    {
                        return false;
                    }
                    client.EndConnect(connect);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
