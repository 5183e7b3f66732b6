using System.Runtime.InteropServices;
using MANTAENUMSLib;

namespace MATRIXDATALib
{
    /// <summary>
    /// The statuses every well and kinetic item carries; the interop interfaces beside this file derive from it.
    /// The same interface as in unbuilt/MATRIXDATALib/MatrixDataIDL.cs, whose other interfaces stand here.
    /// </summary>
    [ComImport]
    [Guid("C9421E9A-E0CA-11D4-845B-0050DAE00239")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IStatusesBase
    {
        [DispId(1)]
        READSTATUS ReadStatus { [DispId(1)] get; [DispId(1)] [param: In] set; }

        [DispId(2)]
        CALCULATEDSTATUS CalculatedStatus { [DispId(2)] get; [DispId(2)] [param: In] set; }

        [DispId(3)]
        USERSTATUS UserStatus { [DispId(3)] get; [DispId(3)] [param: In] set; }

        [DispId(4)]
        AUTOFLAGSTATUS AutoFlagStatus { [DispId(4)] get; [DispId(4)] [param: In] set; }
    }
}
