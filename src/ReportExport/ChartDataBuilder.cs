/*
 * Builds the series, categories and values of a chart from a report chart's data, in the chart's
 * data workbook. FillValues first adds one named series per data entry, then takes category labels
 * from the X values of the first entry that has points, then writes each entry's Y values and
 * optional colour, and finally applies axis crossing. In the worksheet, row 0 holds series names,
 * column 0 holds category labels, and the value of point i of series s sits at row i + 1, column s
 * + 1.
 */
using System.Drawing;
using System.Linq;
using NormeRex.Data.Xml;
using Aspose.Slides;
using Aspose.Slides.Charts;

namespace ReportExport
{
    internal class ChartDataBuilder : ChartRendererBase
    {
        public ChartDataBuilder()
        {
        }

        /// <summary>
        /// Every series must exist before points are added, because FillCategories looks a series
        /// up by the same index it was added at; entries with a null Point list still get a series
        /// but no values.
        /// </summary>
        protected override void FillValues(ReportChart reportChart, IChart chart, int worksheetIndex, IChartDataWorkbook workbook)
        {
            for (int i = 0; i < reportChart.Data.Count(); i++)
            {
                FillSeries(chart, reportChart, worksheetIndex, i, workbook);
            }

            // If no entry has a Point list, no categories are added.
            int? firstSeriesIndex = FindFirstSeriesWithPoints(reportChart);
            if (firstSeriesIndex != null)
            {
                for (int j = 0; j < reportChart.Data[firstSeriesIndex.Value].Point.Count(); j++)
                {
                    AddCategory(chart, reportChart, worksheetIndex, j, firstSeriesIndex.Value, workbook);
                }
            }

            for (int i = 0; i < reportChart.Data.Count(); i++)
            {
                if (reportChart.Data[i].Point != null)
                {
                    FillCategories(chart, reportChart, worksheetIndex, i, workbook);
                }
            }

            ApplyAxisCrossing(reportChart, chart);
        }

        protected override void FillSeries(IChart chart, ReportChart reportChart, int worksheetIndex, int seriesIndex, IChartDataWorkbook workbook)
        {
            IChartSeries series = chart
                .ChartData
                .Series
                .Add(workbook.GetCell(worksheetIndex, 0, seriesIndex + 1, reportChart.Data[seriesIndex].Name),
                chart.Type);
            SetLegendEntryVisibility(reportChart, chart, seriesIndex);
        }

        protected override void FillCategories(IChart chart, ReportChart reportChart, int worksheetIndex, int seriesIndex, IChartDataWorkbook workbook)
        {
            IChartSeries series = chart.ChartData.Series[seriesIndex];
            for (int i = 0; i < reportChart.Data[seriesIndex].Point.Count(); i++)
            {
                // For example, point 0 of series 2 is written to row 1, column 3.
                IChartDataPoint dataPoint = series.DataPoints.AddDataPointForBarSeries(
                    workbook.GetCell(worksheetIndex, i + 1, seriesIndex + 1, reportChart.Data[seriesIndex].Point[i].Y));

                if (!string.IsNullOrEmpty(reportChart.Data[seriesIndex].Colour))
                {
                    var colour = ReportHelpers.ParseColor(reportChart.Data[seriesIndex].Colour);
                    SetSeriesColor(series, colour);
                }
            }
        }

        private void AddCategory(IChart chart, ReportChart reportChart, int worksheetIndex, int pointIndex, int seriesIndex, IChartDataWorkbook workbook)
        {
            IChartCategory category = chart
                .ChartData
                .Categories
                .Add(workbook.GetCell(worksheetIndex, pointIndex + 1, 0, reportChart.Data[seriesIndex].Point[pointIndex].X));
        }

        private void SetSeriesColor(IChartSeries series, Color colour)
        {
            series.Format.Fill.FillType = Aspose.Slides.FillType.Solid;
            series.Format.Fill.SolidFillColor.Color = colour;
        }

        /// <summary>
        /// Returns the index of the first data entry whose Point list is non-null, even if that
        /// list is empty, or null when there is none.
        /// </summary>
        private int? FindFirstSeriesWithPoints(ReportChart reportChart)
        {
            for (int i = 0; i < reportChart.Data.Count(); i++)
            {
                if (reportChart.Data[i].Point != null)
                {
                    return i;
                }
            }

            int? notFound = null;
            return notFound;
        }
    }
}
