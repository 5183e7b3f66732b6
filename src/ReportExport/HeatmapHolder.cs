/*
 * Holds one static Heatmap that is shared by all callers and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class HeatmapHolder
    {
        internal static NormeRex.Data.Xml.Heatmap Map;
    }
}
