/*
 * Declares a COM interface for one well's endpoint result, exposing its reading and calculated
 * status as dispatch-numbered read-write properties.
 */
namespace MATRIXDATALib
{
    using MANTAENUMSLib;
    using System.Runtime.InteropServices;

    [ComImport, Guid("BC195201-E0B7-11D4-845B-0050DAE00239"), TypeIdentifier]
    public interface IEndpointWellData : IStatusesBase
    {
        CALCULATEDSTATUS CalculatedStatus { [DispId(2)] get; [param: In] [DispId(2)] set; }
        double Reading { [DispId(10)] get; [param: In] [DispId(10)] set; }
    }
}
