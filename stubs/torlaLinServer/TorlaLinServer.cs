// Stand-in for the order/transaction COM server behind torlaLinClass (a host not in the files; there
// is no COM here). A managed object in its place: it keeps its transactions in memory and raises the
// _ItorlaLinEvents on the sinks advised at its connection point. Its .NET events go through the
// interop's event provider, found by the ComEventInterface attribute as the runtime finds it for a
// COM object. Members that neither the interop nor its example calls throw NotSupportedException.
namespace torlaLin.Server
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public class TorlaLinServer : torlaLin, IConnectionPointContainer
    {
        private readonly Dictionary<int, TransactionObject> transactions = new Dictionary<int, TransactionObject>();
        private readonly EventConnectionPoint connectionPoint = new EventConnectionPoint();
        private readonly _ItorlaLinEvents_Event events;
        private int lastTransactionID;

        public TorlaLinServer()
        {
            ComEventInterfaceAttribute eventInterface = (ComEventInterfaceAttribute)typeof(_ItorlaLinEvents_Event).GetCustomAttributes(typeof(ComEventInterfaceAttribute), false)[0];
            events = (_ItorlaLinEvents_Event)Activator.CreateInstance(eventInterface.EventProvider,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
        }

        /// <summary>Creates a draft transaction and raises TransactionAdded with its id.</summary>
        public calveTecTransactionObject CreateTransaction(int IsUnBoundTransaction, int TransactionOrderType, string transactionDescription)
        {
            TransactionObject transaction;
            lock (transactions)
            {
                transaction = new TransactionObject(this, ++lastTransactionID);
                transactions.Add(transaction.ID, transaction);
            }
            connectionPoint.Raise(sink => sink.TransactionAdded(transaction.ID));
            return transaction;
        }

        /// <summary>The transaction with that id, or null.</summary>
        public calveTecTransactionObject GetTransaction(int TransactionID)
        {
            TransactionObject transaction;
            lock (transactions)
                return transactions.TryGetValue(TransactionID, out transaction) ? transaction : null;
        }

        /// <summary>Cancels a transaction: it leaves the server, and TransactionRemoved is raised.</summary>
        public void CancelTransaction(int TransactionID)
        {
            lock (transactions)
            {
                if (!transactions.Remove(TransactionID))
                    return;
            }
            connectionPoint.Raise(sink => sink.TransactionRemoved(TransactionID));
        }

        /// <summary>Sends the queued transactions, which become open, between SendReceiveStarted and SendReceiveEnded.</summary>
        public void SendReceive()
        {
            connectionPoint.Raise(sink => sink.SendReceiveStarted());
            List<TransactionObject> queued = new List<TransactionObject>();
            lock (transactions)
            {
                foreach (TransactionObject transaction in transactions.Values)
                {
                    if (transaction.State == StateType.StateType_Queued)
                        queued.Add(transaction);
                }
            }
            foreach (TransactionObject transaction in queued)
                transaction.ChangeState((int)StateType.StateType_Open);
            connectionPoint.Raise(sink => sink.SendReceiveEnded());
        }

        internal void RaiseTransactionUpdated(int transactionID)
        {
            connectionPoint.Raise(sink => sink.TransactionUpdated(transactionID));
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            // A standard COM connection-point container answers an unknown interface id with
            // CONNECT_E_NOCONNECTION. This one throws ArgumentException instead, which a COM
            // caller sees as E_INVALIDARG.
            if (riid != typeof(_ItorlaLinEvents).GUID)
                throw new ArgumentException("No connection point for " + riid, "riid");
            ppCP = connectionPoint;
        }

        /// <summary>
        /// COM lets a container enumerate its connection points, but this one throws
        /// NotSupportedException. A caller can reach the single connection point only through
        /// FindConnectionPoint with the _ItorlaLinEvents id.
        /// </summary>
        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
        public Addresses GetAddresses() { throw new NotSupportedException(); }
        public void Register(object lpUnkModuleServer, int ModuleID) { throw new NotSupportedException(); }
        public void ClearHighImportance(int StatusUpdateID) { throw new NotSupportedException(); }
        public int GetProductOrderTransactionItemID(object lpUnkProductOrderAction) { throw new NotSupportedException(); }
        public calveTecTransactionObject GetTransactionObjectFromProductOrderAction(object lpUnkProductOrderAction) { throw new NotSupportedException(); }
        public void UpdateAccounts(object AccountList) { throw new NotSupportedException(); }
        public void UpdateAccountsFromWebService(object AccountList) { throw new NotSupportedException(); }
        public bool ContainsAccount(string AccountID) { throw new NotSupportedException(); }

        public event _ItorlaLinEvents_SendReceiveStartedEventHandler SendReceiveStarted { add { events.SendReceiveStarted += value; } remove { events.SendReceiveStarted -= value; } }
        public event _ItorlaLinEvents_SendReceiveEndedEventHandler SendReceiveEnded { add { events.SendReceiveEnded += value; } remove { events.SendReceiveEnded -= value; } }
        public event _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler UpdateAccountsFromWebServiceStarted { add { events.UpdateAccountsFromWebServiceStarted += value; } remove { events.UpdateAccountsFromWebServiceStarted -= value; } }
        public event _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler UpdateAccountsFromWebServiceFinished { add { events.UpdateAccountsFromWebServiceFinished += value; } remove { events.UpdateAccountsFromWebServiceFinished -= value; } }
        public event _ItorlaLinEvents_TransactionAddedEventHandler TransactionAdded { add { events.TransactionAdded += value; } remove { events.TransactionAdded -= value; } }
        public event _ItorlaLinEvents_TransactionUpdatedEventHandler TransactionUpdated { add { events.TransactionUpdated += value; } remove { events.TransactionUpdated -= value; } }
        public event _ItorlaLinEvents_TransactionRemovedEventHandler TransactionRemoved { add { events.TransactionRemoved += value; } remove { events.TransactionRemoved -= value; } }
        public event _ItorlaLinEvents_TransactionItemAddedEventHandler TransactionItemAdded { add { events.TransactionItemAdded += value; } remove { events.TransactionItemAdded -= value; } }
        public event _ItorlaLinEvents_TransactionItemUpdatedEventHandler TransactionItemUpdated { add { events.TransactionItemUpdated += value; } remove { events.TransactionItemUpdated -= value; } }
        public event _ItorlaLinEvents_TransactionItemRemovedEventHandler TransactionItemRemoved { add { events.TransactionItemRemoved += value; } remove { events.TransactionItemRemoved -= value; } }
        public event _ItorlaLinEvents_StatusUpdateAddedEventHandler StatusUpdateAdded { add { events.StatusUpdateAdded += value; } remove { events.StatusUpdateAdded -= value; } }
        public event _ItorlaLinEvents_StatusUpdateUpdatedEventHandler StatusUpdateUpdated { add { events.StatusUpdateUpdated += value; } remove { events.StatusUpdateUpdated -= value; } }
    }
}
