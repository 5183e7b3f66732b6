/*
 * Keeps one enumerator over report chart series in a static field shared across the assembly.
 */
#pragma warning disable 1591

namespace App.ChartReports
{
    internal sealed class ReportChartSeriesEnumeratorHolder
    {
	static internal global::System.Collections.Generic.IEnumerator<global::NormeRex.Data.Xml.ReportChartSeries> Series;
    }
}
