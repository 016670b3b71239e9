/*
 * Checks the TCP probe against a loopback listener: the server counts as available while the port
 * listens and as unavailable once it stops.
 */
using System.Net;
using System.Net.Sockets;
using NoahNetworkVerification;
using Xunit;

public class NetworkVerificationTests
{
    // NetworkTest checks the server's fixed port 8200.
    [Fact]
    public void ServerIsAvailableOnlyWhileItsPortListens()
    {
        NetworkTest test = new NetworkTest();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 8200);
        listener.Start();
        try
        {
            Assert.True(test.IsNoahServerAvailble("127.0.0.1", 8200));
            Assert.True(test.IsNoahServerConnectable("127.0.0.1"));
        }
        finally
        {
            listener.Stop();
        }

        // Once the listener has stopped, both probes report the server as unreachable.
        Assert.False(test.IsNoahServerAvailble("127.0.0.1", 8200));
        Assert.False(test.IsNoahServerConnectable("127.0.0.1"));
    }

    [Fact]
    public void ServerIsAvailableOnTheGivenPort()
    {
        // Port 0 lets the system pick a free port, which is read back from `LocalEndpoint` after
        // `Start`.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            Assert.True(new NetworkTest().IsNoahServerAvailble("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
        }
        finally
        {
            listener.Stop();
        }
    }
}
