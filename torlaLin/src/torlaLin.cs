/*
 * Declares the managed interfaces for two COM classes, plus the event members of torlaLinClass.
 * Neither interface adds members of its own: torlaLin joins ItorlaLin with the event interface,
 * and calveTecTransactionObject wraps IeTONATransactionObject, while CoClass names the class each
 * one is paired with.
 */
namespace torlaLin
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid is the identifier COM uses for this interface, so changing it breaks matching with
    /// the COM side.
    /// </summary>
    [CoClass(typeof(torlaLinClass))]
    [Guid("5786BFDF-D806-418F-8C94-EDB54412DD5C")]
    public interface torlaLin : ItorlaLin, _ItorlaLinEvents_Event
    {
    }

    [CoClass(typeof(calveTecTransactionObjectClass))]
    [Guid("83751DB0-2B8D-45FF-AF15-84C65F1C6311")]
    public interface calveTecTransactionObject : IeTONATransactionObject
    {
    }

    public partial class torlaLinClass
    {
        /// <summary>
        /// Extern events carry no body here. Each DispId is the number by which dispatch calls
        /// reach its event, so the values 1 to 12 must stay unique and unchanged.
        /// </summary>
        [DispId(1)]
        public virtual extern event _ItorlaLinEvents_SendReceiveStartedEventHandler SendReceiveStarted;
        [DispId(2)]
        public virtual extern event _ItorlaLinEvents_SendReceiveEndedEventHandler SendReceiveEnded;
        [DispId(3)]
        public virtual extern event _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler UpdateAccountsFromWebServiceStarted;
        [DispId(4)]
        public virtual extern event _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler UpdateAccountsFromWebServiceFinished;
        [DispId(5)]
        public virtual extern event _ItorlaLinEvents_TransactionAddedEventHandler TransactionAdded;
        [DispId(6)]
        public virtual extern event _ItorlaLinEvents_TransactionUpdatedEventHandler TransactionUpdated;
        [DispId(7)]
        public virtual extern event _ItorlaLinEvents_TransactionRemovedEventHandler TransactionRemoved;
        [DispId(8)]
        public virtual extern event _ItorlaLinEvents_TransactionItemAddedEventHandler TransactionItemAdded;
        [DispId(9)]
        public virtual extern event _ItorlaLinEvents_TransactionItemUpdatedEventHandler TransactionItemUpdated;
        [DispId(10)]
        public virtual extern event _ItorlaLinEvents_TransactionItemRemovedEventHandler TransactionItemRemoved;
        [DispId(11)]
        public virtual extern event _ItorlaLinEvents_StatusUpdateAddedEventHandler StatusUpdateAdded;
        [DispId(12)]
        public virtual extern event _ItorlaLinEvents_StatusUpdateUpdatedEventHandler StatusUpdateUpdated;
    }
}
