/*
 * Contract exposing series points as two sequences: chart-type data points and report-chart
 * points.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace Charting
{
    internal interface IChartSeriesPointSource
    {
        IEnumerable<ChartTypeDataSeriesPoint> GetChartTypeSeriesPoints();

        IEnumerable<ReportChartSeriesPoint> GetReportChartSeriesPoints();
    }
}
