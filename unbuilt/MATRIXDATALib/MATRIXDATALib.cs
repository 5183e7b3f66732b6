/*
 * Declares the COM interfaces used to read plate measurement data: a collection of matrices per
 * plate, each matrix's reading type and wells, per-well endpoint readings with a status, and
 * kinetic cycles of time and reading. Wells and Cycles come back as VARIANT objects that callers
 * cast to IEnumerable, as PlatesDataToPmc does.
 */
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using MANTAENUMSLib;

namespace MATRIXDATALib
{
    [ComImport]
    [Guid("2BF13AB1-E097-11D4-845B-0050DAE00239")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface ICommonMatrixData
    {
        /// <summary>
        /// PlatesDataToPmc uses this value to decide whether to read the wells as IEndpointWellData
        /// or IKineticWellData.
        /// </summary>
        [DispId(5)]
        READINGTYPE Type
        {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(5)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Returned as a VARIANT-marshalled object; the converter casts it to IEnumerable and
        /// throws if that cast fails.
        /// </summary>
        [DispId(11)]
        object Wells
        {
            [DispId(11)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }

    [ComImport]
    [Guid("BC195201-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface IEndpointWellData : IStatusesBase
    {
        /// <summary>
        /// The converter counts a reading as valid only when this is READSTATUS_OK.
        /// </summary>
        [DispId(1)]
        READSTATUS ReadStatus
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(1)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(10)]
        double Reading
        {
            [DispId(10)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(10)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    [ComImport]
    [Guid("BC19520A-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface IKineticItemData : IStatusesBase
    {
        [DispId(11)]
        double Reading
        {
            [DispId(11)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(11)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Paired with Reading to form one kinetic point (Time, Reading).
        /// </summary>
        [DispId(12)]
        double Time
        {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [DispId(12)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    [ComImport]
    [Guid("BC195208-E0B7-11D4-845B-0050DAE00239")]
    [TypeIdentifier]
    [CompilerGenerated]
    public interface IKineticWellData : IStatusesBase
    {
        [DispId(11)]
        object Cycles
        {
            [DispId(11)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        /// <summary>
        /// Checked before Cycles; zero means the well has no kinetic points.
        /// </summary>
        [DispId(12)]
        int NumCycles
        {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [ComImport]
    [Guid("2BF13AB5-E097-11D4-845B-0050DAE00239")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    [CompilerGenerated]
    public interface IMatrixDataCollection : IEnumerable
    {
        /// <summary>
        /// Dispatch member 0 makes this the default member; PlatesDataToPmc passes one-based
        /// numbers, so Item(1) is the first matrix.
        /// </summary>
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Item([In][MarshalAs(UnmanagedType.Struct)] object ElementNo);

        [DispId(1)]
        int Count
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
