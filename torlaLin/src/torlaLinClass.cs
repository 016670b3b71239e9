/*
 * Declares the two creatable COM classes. torlaLinClass carries the ItorlaLin methods and raises
 * _ItorlaLinEvents, and calveTecTransactionObjectClass carries the IeTONATransactionObject
 * methods. Every method is extern with no managed body, so each call runs in the COM object the
 * runtime created. The four enums repeat StateType, StatusUpdateType, TransactionOrderType and
 * UserType member for member with the same values, so a value converts between the pairs by
 * casting through int.
 */
namespace torlaLin
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;


    /// <summary>
    /// Same names and values as StateType. StateType_Queued is 2 in both, so casting through int
    /// keeps the meaning.
    /// </summary>
    public enum __MIDL___MIDL_itf_torlaLin_0000_0005_0001
    {
        StateType_Undefined = -(1),

        StateType_Draft = 0,

        StateType_Closed = 1,

        StateType_Queued = 2,

        StateType_Open = 3,

        StateType_Cancelled = 4,
    }

    /// <summary>
    /// Matches StatusUpdateType exactly, including the negative Mixed and Undefined markers.
    /// </summary>
    public enum __MIDL___MIDL_itf_torlaLin_0000_0005_0002
    {
        StatusType_Mixed = -(2),

        StatusType_Undefined = -(1),

        StatusType_Transmitted = 0,

        StatusType_Order_Received = 1,

        StatusType_Accepted = 2,

        StatusType_Declined = 3,

        StatusType_Manufacturer_Request = 4,

        StatusType_Modified = 5,

        StatusType_Canceled = 6,

        StatusType_Production_Status = 7,

        StatusType_Back_Order = 8,

        StatusType_Back_Order_Fulfilled = 9,

        StatusType_Received_Product = 10,

        StatusType_Shipped = 11,

        StatusType_Partial_Shipped = 12,

        StatusType_Memo_Update = 13,

        StatusType_Order_Placed_Via_Printer = 14,

        StatusType_Request_Cancel = 15,

        StatusType_Transmission_Issue = 16,

        StatusType_Modification_Request = 17,
    }
    
    /// <summary>
    /// Matches TransactionOrderType, with Return at 1 and Repair at 2 here as well.
    /// </summary>
    public enum __MIDL___MIDL_itf_torlaLin_0000_0005_0003
    {
        OrderType_Undefined = -(1),

        OrderType_Order = 0,

        OrderType_Repair = 2,

        OrderTypee_Return = 1,

        OrderType_Warranty_Purchase = 3,

        OrderType_Warranty_Extension = 4,

        OrderType_Warranty_Assignment = 5,
    }
    
    /// <summary>
    /// Matches UserType, from -1 through 2.
    /// </summary>
    public enum __MIDL___MIDL_itf_torlaLin_0000_0005_0004
    {
        UserType_Undefined = -(1),

        UserType_Traditional = 0,

        UserTypee_Transitional = 1,

        UserTypee_Electronic = 2,
    }

    [ComImport]
    [GuidAttribute("05D0D67E-DF27-4419-A4A6-264735BF00CF")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfacesAttribute("torlaLin._ItorlaLinEvents\0\0")]
    public partial class torlaLinClass : ItorlaLin, torlaLin, _ItorlaLinEvents_Event
    {
        /// <summary>
        /// Because the class is ComImport with a GUID, new torlaLinClass() makes the runtime create
        /// the COM object with that CLSID. ClassInterfaceType.None exposes no class interface of
        /// its own. The null characters in the ComSourceInterfaces string end its list of event
        /// interfaces. The extern methods here repeat ItorlaLin's DispIds and marshaling and must
        /// stay in step with it.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Addresses GetAddresses();
        /// <summary>
        /// Both arguments pass through unchanged. IUnknown marshaling means the managed side
        /// accepts any COM-capable object as the module server.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Register([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkModuleServer, [In] int ModuleID);
        /// <summary>
        /// The transaction comes back as an interface pointer wrapped by the runtime.
        /// CancelTransaction and GetTransaction take an int TransactionID, the same parameter name
        /// the transaction events report.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern calveTecTransactionObject CreateTransaction([In] int IsUnBoundTransaction, [In] int TransactionOrderType, [In] [MarshalAs(UnmanagedType.BStr)] string transactionDescription);
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern calveTecTransactionObject GetTransaction([In] int TransactionID);
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CancelTransaction([In] int TransactionID);
        /// <summary>
        /// SendReceive takes and returns nothing. _ItorlaLinEvents declares SendReceiveStarted and
        /// SendReceiveEnded callbacks with matching names.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SendReceive();
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ClearHighImportance([In] int StatusUpdateID);
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int GetProductOrderTransactionItemID([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction);
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern calveTecTransactionObject GetTransactionObjectFromProductOrderAction([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction);
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UpdateAccounts([In] [MarshalAs(UnmanagedType.Struct)] object AccountList);
        /// <summary>
        /// As with UpdateAccounts, AccountList is a VARIANT. The event interface declares
        /// UpdateAccountsFromWebServiceStarted and Finished callbacks with matching names.
        /// </summary>
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void UpdateAccountsFromWebService([In] [MarshalAs(UnmanagedType.Struct)] object AccountList);
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ContainsAccount([In] [MarshalAs(UnmanagedType.BStr)] string AccountID);
    }

    /// <summary>
    /// As a ComImport class marked FCanCreate, new calveTecTransactionObjectClass() asks COM for an
    /// instance by this CLSID. ItorlaLin instead hands back existing transactions as
    /// calveTecTransactionObject interfaces.
    /// </summary>
    [ComImport]
    [GuidAttribute("1811F7BB-4F78-44AB-A82D-2691B8C0B411")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class calveTecTransactionObjectClass : IeTONATransactionObject, calveTecTransactionObject
    {
        /// <summary>
        /// DispIds 1, 2, 6, 8, 11, 13, 16, 18 and 19, and the marshaling on each method, repeat
        /// IeTONATransactionObject, so late-bound and early-bound calls reach the same server
        /// entries.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int AttachActionItem([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkAction);
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object AttachFileItem([In] [MarshalAs(UnmanagedType.BStr)] string pathAndFilename);
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ChangeState([In] int newState);
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RemoveItem([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkAction);
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object GetItems();
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AttachStatusUpdate([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkStatusUpdateAction);
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object GetAction();
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object CreateProductOrder([In] [MarshalAs(UnmanagedType.BStr)] string description);
        /// <summary>
        /// The kind is a raw int, so no managed code checks that it is one of the StatusUpdateType
        /// values. The description is sent as a BSTR.
        /// </summary>
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object CreateStatusUpdate([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction, [In] int StatusUpdateType, [In] [MarshalAs(UnmanagedType.BStr)] string description);
    }
}
