using MANTAENUMSLib;
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    /// <summary>
    /// COM interop view of a plate's matrix; the Guid and DispIds must match the engine's type
    /// library or late-bound calls reach the wrong member.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("2BF13AB1-E097-11D4-845B-0050DAE00239")]

    public interface ICommonMatrixData
    {
        [DispId(5)]
        READINGTYPE Type
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [param: In]
            set;
        }
        [DispId(11)]
        object Wells
        {
            // Returned as a VARIANT, so callers cast the object themselves.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
        // Members MantaAutomate calls, as the Manta2 integration's copy declares them: the matrix's name, the mean
        // reading of a group by its 1-based index, and the scan's width and height (points)
        [DispId(7)]
        string Name { get; set; }
        [IndexerName("Mean")]
        double this[int lGroupIndex] { [DispId(20)] get; }
        [DispId(39)]
        int ScanWidth { get; set; }
        [DispId(40)]
        int ScanHeight { get; set; }
    }
}
