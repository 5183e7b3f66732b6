/*
 * Plain property bag holding the titles, axis limits, series, style and customization needed to
 * draw a single report chart.
 */
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal class ChartContext
    {
        public string ObservationName { get; set; }
        public string ChartTitle { get; set; }
        public string YAxisTitle { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
        public ReportChartSeries[] ChartSeries { get; set; }
        public ReportStyle Style { get; set; }
        public ChartCustomization ChartCustomization { get; set; }
    }
}
