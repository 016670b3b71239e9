/*
 * Declares a creatable COM class and an interface bound to it, so new Address() in C# makes the
 * runtime create AddressClass through its CLSID.
 */
namespace torlaLin
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [CoClass(typeof(AddressClass))]
    [Guid("F4884AFC-1D00-4893-A64B-4BDBD25749D1")]
    public interface Address : IAddress
    {
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("6D9E3907-7AC4-4045-94E9-04671F503758"), ClassInterface(ClassInterfaceType.None)]
    public class AddressClass : IAddress, Address
    {
        /// <summary>
        /// The argument is marshaled as a VARIANT, and late-bound callers reach this method by
        /// dispatch ID 21.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void PutContents([In, MarshalAs(UnmanagedType.Struct)] object newVal);
    }
}
