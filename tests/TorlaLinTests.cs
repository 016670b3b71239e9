using torlaLin;
using torlaLin.Server;
using Xunit;

public class TorlaLinTests
{
    // Another subscription stays: removing the last one releases the connection point as a COM
    // object (Marshal.ReleaseComObject), which the managed stand-in is not.
    [Fact]
    public void UnsubscribedHandlerIsNoLongerCalled()
    {
        torlaLin.torlaLin server = new TorlaLinServer();
        int added = 0, removed = 0;
        _ItorlaLinEvents_TransactionAddedEventHandler onAdded = id => added++;
        server.TransactionAdded += onAdded;
        server.TransactionRemoved += id => removed++;

        server.TransactionAdded -= onAdded;
        server.CreateTransaction(0, (int)TransactionOrderType.OrderType_Order, "order");

        Assert.Equal(0, added);
        server.CancelTransaction(1);
        Assert.Equal(1, removed);
    }

    // The server's events reach the handlers through the interop's event provider and sink helpers.
    [Fact]
    public void SinkHelperPassesTheTransactionID()
    {
        torlaLin.torlaLin server = new TorlaLinServer();
        int added = 0;
        server.TransactionAdded += id => added = id;

        calveTecTransactionObject order = server.CreateTransaction(0, (int)TransactionOrderType.OrderType_Order, "order");

        Assert.NotEqual(0, added);
        Assert.Same(order, server.GetTransaction(added));
    }
}
