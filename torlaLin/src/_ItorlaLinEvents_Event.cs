/*
 * Declares the .NET events for the twelve callbacks of the _ItorlaLinEvents COM source interface.
 * FHidden hides the interface in type-library browsers, and ComVisible(false) keeps it out of COM.
 */
namespace torlaLin
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The .NET events of the _ItorlaLinEvents source interface; the runtime routes them to the
    /// event provider named here, which subscribes on the object's connection point.
    /// </summary>
    [ComEventInterface(typeof(_ItorlaLinEvents), typeof(_ItorlaLinEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _ItorlaLinEvents_Event
    {
        /// <summary>
        /// Each event has its own delegate type, and the provider keeps a separate delegate field
        /// per event in every sink helper. A new event here therefore needs a matching add_ and
        /// remove_ pair and a helper field.
        /// </summary>
        event _ItorlaLinEvents_SendReceiveStartedEventHandler SendReceiveStarted;
        event _ItorlaLinEvents_SendReceiveEndedEventHandler SendReceiveEnded;
        event _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler UpdateAccountsFromWebServiceStarted;
        event _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler UpdateAccountsFromWebServiceFinished;
        event _ItorlaLinEvents_TransactionAddedEventHandler TransactionAdded;
        event _ItorlaLinEvents_TransactionUpdatedEventHandler TransactionUpdated;
        event _ItorlaLinEvents_TransactionRemovedEventHandler TransactionRemoved;
        event _ItorlaLinEvents_TransactionItemAddedEventHandler TransactionItemAdded;
        event _ItorlaLinEvents_TransactionItemUpdatedEventHandler TransactionItemUpdated;
        event _ItorlaLinEvents_TransactionItemRemovedEventHandler TransactionItemRemoved;
        event _ItorlaLinEvents_StatusUpdateAddedEventHandler StatusUpdateAdded;
        event _ItorlaLinEvents_StatusUpdateUpdatedEventHandler StatusUpdateUpdated;
    }
}
