/*
 * Allocates an array of report chart series points of the given length, with every slot starting
 * at its default value.
 */
namespace App.ChartReports
{
    sealed class ReportChartSeriesPointArrayFactory
    {
        internal static NormeRex.Data.Xml.ReportChartSeriesPoint[] CreatePoints(int length) => new NormeRex.Data.Xml.ReportChartSeriesPoint [length];
    }
}
