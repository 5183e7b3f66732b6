/*
 * Declares an enumerable COM collection of matrix data: Item takes and returns VARIANTs, and its
 * DispId 0 makes it the default member. Count gives the number of elements.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("2BF13AB5-E097-11D4-845B-0050DAE00239")]
    [DefaultMember("Item")]
    public interface IMatrixDataCollection : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In][MarshalAs(UnmanagedType.Struct)] object ElementNo);
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1)] get; }
    }
}
