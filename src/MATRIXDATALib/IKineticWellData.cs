/*
 * Gives a kinetic well's data over COM: Cycles comes back as a VARIANT, so its .NET type depends
 * on what the COM side stores, and NumCycles is a separate read-only count.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("BC195208-E0B7-11D4-845B-0050DAE00239")]
    public interface IKineticWellData : IStatusesBase
    {
        [DispId(11)]
        object Cycles
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        [DispId(12)]
        int NumCycles { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(12)] get; }
    }
}
