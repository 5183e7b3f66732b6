/*
 * Unboxes an object to the Aspose.Slides LegendPositionType enum, which is distinct from the Cells
 * enum; a null argument or an incompatible box throws.
 */
namespace ReportExport
{
    internal sealed class SlidesLegendCast
    {
        internal static Aspose.Slides.Charts.LegendPositionType Convert(
            object value
        )
        {
            return (Aspose.Slides.Charts.LegendPositionType)value;
        }
    }
}
