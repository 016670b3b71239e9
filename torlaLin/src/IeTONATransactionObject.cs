/*
 * Declares the transaction object's COM methods. Through it a caller attaches or removes actions,
 * status updates and files, reads its items and action, changes its state and creates product
 * orders and status updates. Each call has no managed body and goes straight to the COM object.
 */
namespace torlaLin
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    
    /// <summary>
    /// The Guid is the interface ID the runtime asks the COM object for, so it must not change.
    /// With no InterfaceType attribute a ComImport interface is dual and bound through its vtable,
    /// so the members must keep this declaration order.
    /// </summary>
    [ComImport]
    [Guid("83751DB0-2B8D-45FF-AF15-84C65F1C6311")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | 
        TypeLibTypeFlags.FDual | 
        TypeLibTypeFlags.FDispatchable)]
    public interface IeTONATransactionObject
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int AttachActionItem([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkAction);
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object AttachFileItem([In] [MarshalAs(UnmanagedType.BStr)] string pathAndFilename);
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ChangeState([In] int newState);
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveItem([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkAction);
        /// <summary>
        /// UnmanagedType.Struct on an object means a VARIANT. The runtime turns it into whatever
        /// managed value the VARIANT holds, so callers must check the result's type before using
        /// it.
        /// </summary>
        [DispId(11)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object GetItems();
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AttachStatusUpdate([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkStatusUpdateAction);
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object GetAction();
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object CreateProductOrder([In] [MarshalAs(UnmanagedType.BStr)] string description);
        /// <summary>
        /// StatusUpdateType is a plain int here, so the managed side accepts any number and an enum
        /// value has to be cast, for example (int)StatusUpdateType.StatusType_Shipped gives 11.
        /// </summary>
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object CreateStatusUpdate([In] [MarshalAs(UnmanagedType.IUnknown)] object lpUnkProductOrderAction, [In] int StatusUpdateType, [In] [MarshalAs(UnmanagedType.BStr)] string description);
    }
}
