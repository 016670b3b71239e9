/*
 * Describes the dual COM interface for one address, whose single member can be reached both
 * through the vtable and through IDispatch.
 */
namespace torlaLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("F4884AFC-1D00-4893-A64B-4BDBD25749D1"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IAddress
    {
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        void PutContents([In, MarshalAs(UnmanagedType.Struct)] object newVal);
    }
}
