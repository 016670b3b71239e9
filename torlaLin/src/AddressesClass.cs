/*
 * Declares a creatable COM collection class of addresses whose enumeration goes through dispatch
 * member -4, which lets C# foreach walk the native collection.
 */
namespace torlaLin
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.CustomMarshalers;

    [Guid("F61DB0AA-4595-42F3-97D1-5B2D8BC946D4"), CoClass(typeof(AddressesClass))]
    public interface Addresses : IAddresses
    {
    }

    [ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("F583A953-25B8-4CBF-9AAC-EE3B32067897")]
    public class AddressesClass : IAddresses, Addresses, IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard COM new-enum member, and the custom marshaler wraps the
        /// returned IEnumVARIANT as a .NET IEnumerator.
        /// </summary>
        [DispId(-4)][return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef=typeof(EnumeratorToEnumVariantMarshaler))][MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern IEnumerator GetEnumerator();
    }
}
