/*
 * Unboxes an object to the Aspose.Cells ChartMarkerType enum; a null argument or an incompatible
 * boxed value throws.
 */
namespace ReportExport
{
    internal sealed class ChartMarkerTypeCast
    {
        internal static Aspose.Cells.Charts.ChartMarkerType Convert(
            object value
        )
        {
            return (Aspose.Cells.Charts.ChartMarkerType)value;
        }
    }
}
