using System.Runtime.InteropServices;

namespace MATRIXDATALib
{
    /// <summary>
    /// One point of a scanned well (the Manta2 integration's declaration, as a single file: that integration's
    /// MATRIXDATALib.cs holds other copies of types built here; read by ArsToMeasurementXml).
    /// </summary>
    [ComImport]
    [Guid("132CECC3-A0EA-4D97-AE2F-75F5129122E3")]
    [TypeIdentifier]
    public interface IScanItemData : IStatusesBase
    {
        [DispId(11)]
        double Reading { [DispId(11)] get; [DispId(11)] [param: In] set; }
    }
}
