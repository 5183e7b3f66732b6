/*
 * Unboxes an object to the Aspose.Cells LegendPositionType enum, which is distinct from the Slides
 * enum; a null argument or an incompatible box throws.
 */
namespace ReportExport
{
    internal sealed class LegendPositionCast
    {
        internal static Aspose.Cells.Charts.LegendPositionType Convert(
            object value
        )
        {
            return (Aspose.Cells.Charts.LegendPositionType)value;
        }
    }
}
