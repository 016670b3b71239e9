/*
 * Relays event notifications arriving through the _ItorlaLinEvents interface to managed delegates.
 * The sink class implements that interface, and each method forwards its integer arguments
 * unchanged to the matching delegate field when that field is set, otherwise returning without
 * effect. Code in this assembly creates the sink and assigns the delegate fields it wants served,
 * so notifications for unassigned fields are dropped. m_dwCookie is initialized here and left for
 * that code to use.
 */
namespace torlaLin
{
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ItorlaLinEvents_SinkHelper : _ItorlaLinEvents
    {
        /// <summary>
        /// Each public field holds one delegate value, which may combine several handlers; plain
        /// assignment replaces what was there, while += adds to it. A null field means that
        /// notification is ignored.
        /// </summary>
        public _ItorlaLinEvents_SendReceiveStartedEventHandler m_SendReceiveStartedDelegate;
        public _ItorlaLinEvents_SendReceiveEndedEventHandler m_SendReceiveEndedDelegate;
        public _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler m_UpdateAccountsFromWebServiceStartedDelegate;
        public _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler m_UpdateAccountsFromWebServiceFinishedDelegate;
        public _ItorlaLinEvents_TransactionAddedEventHandler m_TransactionAddedDelegate;
        public _ItorlaLinEvents_TransactionUpdatedEventHandler m_TransactionUpdatedDelegate;
        public _ItorlaLinEvents_TransactionRemovedEventHandler m_TransactionRemovedDelegate;
        public _ItorlaLinEvents_TransactionItemAddedEventHandler m_TransactionItemAddedDelegate;
        public _ItorlaLinEvents_TransactionItemUpdatedEventHandler m_TransactionItemUpdatedDelegate;
        public _ItorlaLinEvents_TransactionItemRemovedEventHandler m_TransactionItemRemovedDelegate;
        public _ItorlaLinEvents_StatusUpdateAddedEventHandler m_StatusUpdateAddedDelegate;
        public _ItorlaLinEvents_StatusUpdateUpdatedEventHandler m_StatusUpdateUpdatedDelegate;

        /// <summary>
        /// Set to zero in the constructor; no code in this class reads or changes it afterward.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Every callback has this shape: check the field for null, then invoke it synchronously on
        /// the calling thread, so an exception from a handler propagates back to whoever called
        /// this method.
        /// </summary>
        public void SendReceiveStarted()
        {
            if (m_SendReceiveStartedDelegate != null)
            {
                m_SendReceiveStartedDelegate();
                return;
            }
        }

        public void SendReceiveEnded()
        {
            if (m_SendReceiveEndedDelegate != null)
            {
                m_SendReceiveEndedDelegate();
                return;
            }
        }

        public void UpdateAccountsFromWebServiceStarted()
        {
            if (m_UpdateAccountsFromWebServiceStartedDelegate != null)
            {
                m_UpdateAccountsFromWebServiceStartedDelegate();
                return;
            }
        }

        public void UpdateAccountsFromWebServiceFinished()
        {
            if (m_UpdateAccountsFromWebServiceFinishedDelegate != null)
            {
                m_UpdateAccountsFromWebServiceFinishedDelegate();
                return;
            }
        }

        /// <summary>
        /// The transaction id is passed through with no range check, so zero or negative values
        /// reach the handler as given.
        /// </summary>
        public void TransactionAdded(int transactionId)
        {
            if (m_TransactionAddedDelegate != null)
            {
                m_TransactionAddedDelegate(transactionId);
                return;
            }
        }

        public void TransactionUpdated(int transactionId)
        {
            if (m_TransactionUpdatedDelegate != null)
            {
                m_TransactionUpdatedDelegate(transactionId);
                return;
            }
        }

        public void TransactionRemoved(int transactionId)
        {
            if (m_TransactionRemovedDelegate != null)
            {
                m_TransactionRemovedDelegate(transactionId);
                return;
            }
        }

        /// <summary>
        /// Item callbacks pass the transaction id first and the item id second, matching the
        /// delegate's parameter order.
        /// </summary>
        public void TransactionItemAdded(int transactionId, int itemId)
        {
            if (m_TransactionItemAddedDelegate != null)
            {
                m_TransactionItemAddedDelegate(transactionId, itemId);
                return;
            }
        }

        public void TransactionItemUpdated(int transactionId, int itemId)
        {
            if (m_TransactionItemUpdatedDelegate != null)
            {
                m_TransactionItemUpdatedDelegate(transactionId, itemId);
                return;
            }
        }

        public void TransactionItemRemoved(int transactionId, int itemId)
        {
            if (m_TransactionItemRemovedDelegate != null)
            {
                m_TransactionItemRemovedDelegate(transactionId, itemId);
                return;
            }
        }

        /// <summary>
        /// Status update callbacks add a third id after the transaction and item ids; the handler
        /// gets all three exactly as supplied.
        /// </summary>
        public void StatusUpdateAdded(int transactionId, int itemId, int statusUpdateId)
        {
            if (m_StatusUpdateAddedDelegate != null)
            {
                m_StatusUpdateAddedDelegate(transactionId, itemId, statusUpdateId);
                return;
            }
        }

        public void StatusUpdateUpdated(int transactionId, int itemId, int statusUpdateId)
        {
            if (m_StatusUpdateUpdatedDelegate != null)
            {
                m_StatusUpdateUpdatedDelegate(transactionId, itemId, statusUpdateId);
                return;
            }
        }

        /// <summary>
        /// Internal, so only this assembly can create a sink. Nulling each delegate and zeroing the
        /// cookie repeats a new object's defaults, leaving every notification ignored until a field
        /// is assigned.
        /// </summary>
        internal _ItorlaLinEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_SendReceiveStartedDelegate = null;
            this.m_SendReceiveEndedDelegate = null;
            this.m_UpdateAccountsFromWebServiceStartedDelegate = null;
            this.m_UpdateAccountsFromWebServiceFinishedDelegate = null;
            this.m_TransactionAddedDelegate = null;
            this.m_TransactionUpdatedDelegate = null;
            this.m_TransactionRemovedDelegate = null;
            this.m_TransactionItemAddedDelegate = null;
            this.m_TransactionItemUpdatedDelegate = null;
            this.m_TransactionItemRemovedDelegate = null;
            this.m_StatusUpdateAddedDelegate = null;
            this.m_StatusUpdateUpdatedDelegate = null;
        }
    }
}
