/*
 * Describes the callbacks the COM object raises. Some mark the start and end of send/receive and
 * of the account web-service update. Others report transactions, transaction items and status
 * updates being added, updated or removed. Each notice carries only int ids, from TransactionID
 * alone up to TransactionID, TransactionItemID and StatusUpdateID. A handler that needs more than
 * the id has to ask again, for example through ItorlaLin.GetTransaction. The delegates match the
 * interface's methods one to one by name and parameters, and torlaLinClass names this interface as
 * its event source.
 */
namespace torlaLin
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    
    /// <summary>
    /// ComVisible(false) keeps these delegates from being exposed to COM. Their parameter lists
    /// must stay identical to the sink methods of the same name below.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_SendReceiveStartedEventHandler();
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_SendReceiveEndedEventHandler();
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler();
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler();
    /// <summary>
    /// The ids arrive by value as [In] ints, so a handler cannot hand anything back to the COM
    /// object through them.
    /// </summary>
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionAddedEventHandler([In] int TransactionID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionUpdatedEventHandler([In] int TransactionID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionRemovedEventHandler([In] int TransactionID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionItemAddedEventHandler([In] int TransactionID, [In] int TransactionItemID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionItemUpdatedEventHandler([In] int TransactionID, [In] int TransactionItemID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_TransactionItemRemovedEventHandler([In] int TransactionID, [In] int TransactionItemID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_StatusUpdateAddedEventHandler([In] int TransactionID, [In] int TransactionItemID, [In] int StatusUpdateID);
    [ComVisible(false)]
    public delegate void _ItorlaLinEvents_StatusUpdateUpdatedEventHandler([In] int TransactionID, [In] int TransactionItemID, [In] int StatusUpdateID);
    
    /// <summary>
    /// This is a pure dispinterface. The COM object fires each event through IDispatch::Invoke with
    /// its DispId, so ids 1 to 12 must match the server's, while declaration order, unlike in the
    /// dual interfaces, does not matter.
    /// </summary>
    [ComImport]
    [Guid("BDD9D31D-0D9F-4871-8F4F-2208AFB16C47")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ItorlaLinEvents
    {
        /// <summary>
        /// PreserveSig stops the runtime from turning an HRESULT into an exception on these calls.
        /// </summary>
        [
            DispId(1),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void SendReceiveStarted();

        [
            DispId(2),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void SendReceiveEnded();

        [
            DispId(3),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void UpdateAccountsFromWebServiceStarted();

        [
            DispId(4),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void UpdateAccountsFromWebServiceFinished();

        [
            DispId(5),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionAdded([In] int TransactionID);

        [
            DispId(6),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionUpdated([In] int TransactionID);

        [
            DispId(7),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionRemoved([In] int TransactionID);

        [
            DispId(8),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionItemAdded([In] int TransactionID, [In] int TransactionItemID);

        [
            DispId(9),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionItemUpdated([In] int TransactionID, [In] int TransactionItemID);

        [
            DispId(10),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void TransactionItemRemoved([In] int TransactionID, [In] int TransactionItemID);

        [
            DispId(11),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void StatusUpdateAdded([In] int TransactionID, [In] int TransactionItemID, [In] int StatusUpdateID);

        /// <summary>
        /// DispId 12 is the highest used here. Any added event needs an id agreed with the server
        /// rather than one already taken.
        /// </summary>
        [
            DispId(12),
            MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)
        ]
        void StatusUpdateUpdated([In] int TransactionID, [In] int TransactionItemID, [In] int StatusUpdateID);
    }
}
