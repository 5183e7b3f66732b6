/*
 * Describes one item of a kinetic read over COM: a double reading paired with a double time, each
 * settable, on top of IStatusesBase.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    [ComImport]
    [TypeIdentifier]
    [Guid("BC19520A-E0B7-11D4-845B-0050DAE00239")]
    public interface IKineticItemData : IStatusesBase
    {
        /// <summary>
        /// DispId 11 is also used by IKineticWellData.Cycles; dispatch IDs only name members within
        /// one interface, so the two do not clash.
        /// </summary>
        [DispId(11)]
        double Reading
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            [param: In]
            set;
        }
        [DispId(12)]
        double Time
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(12)]
            [param: In]
            set;
        }
    }
}
