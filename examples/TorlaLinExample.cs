/*
 * Writes each transaction server event to the console, then creates an order, queues it, runs a
 * send/receive and cancels the transaction. The added handler keeps the id of the last added
 * transaction, and the cancel uses that id.
 */
using System;
using torlaLin;
using torlaLin.Server;

namespace Examples
{
    /// <summary>006: the order/transaction interop's events, raised by the stand-in of its COM server.</summary>
    public static class TorlaLinExample
    {
        public static void Run()
        {
            torlaLin.torlaLin server = new TorlaLinServer();
            int added = 0;
            server.TransactionAdded += id => { added = id; Console.WriteLine("Transaction {0} added", id); };
            server.TransactionUpdated += id => Console.WriteLine("Transaction {0} updated", id);
            server.TransactionRemoved += id => Console.WriteLine("Transaction {0} removed", id);
            server.SendReceiveStarted += () => Console.WriteLine("Send/receive started");
            server.SendReceiveEnded += () => Console.WriteLine("Send/receive ended");

            calveTecTransactionObject order = server.CreateTransaction(0, (int)TransactionOrderType.OrderType_Order, "Hearing aid order");
            order.ChangeState((int)StateType.StateType_Queued);
            server.SendReceive();
            // If TransactionAdded never fired, added is still 0, and id 0 is the one cancelled.
            server.CancelTransaction(added);
        }
    }
}
