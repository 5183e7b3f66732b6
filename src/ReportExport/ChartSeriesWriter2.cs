/*
 * Writes one chart series into an Aspose.Cells chart. The series' data is first written to the
 * worksheet, then a chart series is added over the Y range stored in SeriesRanges at the same
 * index, followed by its X values, name, error bars, fill colour, per-point colours and legend
 * entry visibility.
 */
using System.Linq;
namespace ReportExport {
    class ChartSeriesWriter2 : ReportChartWriter {
        protected override void WriteSeries(Aspose.Cells.Worksheet worksheet, SheetLayoutState state, NormeRex.Data.Xml.ReportChart chart, int seriesIndex, Aspose.Cells.Charts.Chart excelChart) {
            NormeRex.Data.Xml.ReportChartSeries series = chart.Data[seriesIndex];
            // Runs before the series is added, because the Add call and XValues read SeriesRanges
            // at this index.
            WriteSeriesData(worksheet, state, chart, seriesIndex);
            // The second argument is true only for Columns orientation; Aspose then reads the
            // range's values down columns.
            int addedIndex = excelChart.NSeries.Add(SeriesRanges[seriesIndex].YRange, (series.Orientation == NormeRex.Data.Xml.ReportChartSeriesOrientation.Columns));
            Aspose.Cells.Charts.Series chartSeries = excelChart.NSeries[addedIndex];
            chartSeries.XValues = SeriesRanges[seriesIndex].XRange;
            ReportChartWriter.ApplySeriesName(chartSeries, series);
            ApplyErrorBars(seriesIndex, series, chartSeries);
            if (!string.IsNullOrEmpty(series.Colour)) {
                chartSeries.Area.ForegroundColor = ReportHelpers.ParseColor(series.Colour);
            };
            // With no point entries, the chart's point collection is cleared.
            if ((((series.Point == null) 
                        || (series.Point.Any() == false)))) {
                chartSeries.Points.Clear();
            }
            else {
                // The loop bound is the chart's point count, and series.Point is read at the same
                // index. A point with an empty colour keeps its default fill.
                for (int pointIndex = 0; (pointIndex < chartSeries.Points.Count); pointIndex = (pointIndex + 1)) {
                    if (!string.IsNullOrEmpty(series.Point[pointIndex].Colour)) {
                        chartSeries.Points[pointIndex].Area.ForegroundColor = ReportHelpers.ParseColor(series.Point[pointIndex].Colour);
                    };
                };
            };
            ApplyLegendEntryVisibility(chart, chartSeries.LegendEntry, seriesIndex);
        }
    }
}
