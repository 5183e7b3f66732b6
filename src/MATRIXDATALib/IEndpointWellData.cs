/*
 * Exposes one endpoint well's result over COM as a READSTATUS and a double reading, both readable
 * and writable, on top of IStatusesBase. Casting a COM object to it queries for the Guid given
 * here, and the cast fails if the object lacks it.
 */
using MANTAENUMSLib;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("BC195201-E0B7-11D4-845B-0050DAE00239")]
    public interface IEndpointWellData : IStatusesBase
    {
        [DispId(1)]
        READSTATUS ReadStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In]
            set;
        }
        [DispId(10)]
        double Reading
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
            [param: In]
            set;
        }
    }
}
