/*
 * Uses "as" to get an Aspose.Slides Chart, returning null for a null argument or a non-chart
 * object.
 */
namespace ReportExport
{
    internal sealed class ChartCast
    {
        internal static Aspose.Slides.Charts.Chart As(
            object value
        )
        {
            return value as Aspose.Slides.Charts.Chart;
        }
    }
}
