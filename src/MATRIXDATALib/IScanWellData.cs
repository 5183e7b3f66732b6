using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    /// <summary>
    /// A scanned well: its scan points (IScanItemData) (the Manta2 integration's declaration, as a single file: that
    /// integration's MATRIXDATALib.cs holds other copies of types built here; read by ArsToMeasurementXml).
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
