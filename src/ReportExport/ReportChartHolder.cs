/*
 * Holds one static ReportChart that is shared by all callers and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class ReportChartHolder
    {
        internal static NormeRex.Data.Xml.ReportChart Chart;
    }
}
