/*
 * Declares the main COM entry point. It creates, fetches and cancels transactions by int id,
 * registers a module server, starts a send/receive cycle, clears a status update's flag and
 * updates or queries accounts. Transactions come back as calveTecTransactionObject interface
 * pointers. Actions go in only as bare IUnknown, so nothing on the managed side checks what kind
 * of object is passed.
 */
namespace torlaLin
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;


    /// <summary>
    /// The interface ID is fixed, and because this dual interface binds through its vtable, members
    /// must stay in this order. The DispIds serve late-bound callers and are not consecutive, so
    /// each must match the server's.
    /// </summary>
    [ComImport]
    [Guid("5786BFDF-D806-418F-8C94-EDB54412DD5C")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | 
        TypeLibTypeFlags.FDual | 
        TypeLibTypeFlags.FDispatchable)]
    public interface ItorlaLin
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Addresses GetAddresses();
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Register([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkModuleServer, [In] int ModuleID);
        /// <summary>
        /// IsUnBoundTransaction and TransactionOrderType are raw ints, so any number is passed
        /// through unchecked. An enum value must be cast, for example OrderType_Repair becomes 2.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        calveTecTransactionObject CreateTransaction([In] int IsUnBoundTransaction, [In] int TransactionOrderType, [In] [MarshalAs(UnmanagedType.BStr)] string transactionDescription);
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        calveTecTransactionObject GetTransaction([In] int TransactionID);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CancelTransaction([In] int TransactionID);
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SendReceive();
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearHighImportance([In] int StatusUpdateID);
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetProductOrderTransactionItemID([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction);
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        calveTecTransactionObject GetTransactionObjectFromProductOrderAction([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction);
        /// <summary>
        /// AccountList travels as a VARIANT, so any value the runtime can wrap in one is accepted
        /// here. Its shape is left to the COM side.
        /// </summary>
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void UpdateAccounts([In] [MarshalAs(UnmanagedType.Struct)] object AccountList);
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void UpdateAccountsFromWebService([In] [MarshalAs(UnmanagedType.Struct)] object AccountList);
        /// <summary>
        /// With no MarshalAs, COM interop marshals this bool return as a VARIANT_BOOL, where true
        /// arrives as -1 and is converted back to true.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ContainsAccount([In] [MarshalAs(UnmanagedType.BStr)] string AccountID);
    }
}
