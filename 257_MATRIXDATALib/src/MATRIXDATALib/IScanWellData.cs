using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    /// <summary>
    /// A scanned well: its scan points (IScanItemData) (051's declaration, as a single file: 051's MATRIXDATALib.cs holds
    /// other copies of types built here; read by 051's ArsToMeasurementXml).
    /// </summary>
    [ComImport]
    [Guid("B0ABA0CE-12A3-4986-9C93-648F44BECED9")]
    [TypeIdentifier]
    public interface IScanWellData : IStatusesBase
    {
        [DispId(11)]
        object Scans { [DispId(11)] [return: MarshalAs(UnmanagedType.Struct)] get; }
    }
}
