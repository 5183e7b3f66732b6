using System;
using Aspose.Slides;
using Aspose.Slides.Charts;
using NormeRex.Data.Xml;
using ChartType = Aspose.Slides.Charts.ChartType;

namespace ReportExport
{
    /// <summary>
    /// The Powerpoint report chart.
    /// </summary>
    internal class ChartReportRenderer : ChartRendererBase
    {
        #region Members

        // The next chart y value cell
        private int nextY = 1;
        
        #endregion

        #region Methods - Protected

        /// <summary>
        /// Adds chart data to the given chart
        /// </summary>
        /// <param name="repChart">Report chart to add the data from</param>
        /// <param name="chart">Chart to add the data to</param>
        /// <param name="chartIndex">Index of the chart</param>
        /// <param name="workbook">Cell data for a given chart</param>
        protected override void FillValues(ReportChart repChart, IChart chart, int chartIndex, IChartDataWorkbook workbook)
        {
            // Count is one lower than 'points'
            for (int i = 0; i < repChart.Data.Length; i++)
            {
                // Add series to the chart
                FillSeries(chart, repChart, chartIndex, i, workbook);
            }

            // Reset the next x and y cells
            ResetChartCellVariables();

            // Start on next x & y
            for (int i = 0; i < repChart.Data.Length; i++)
            {
                // As all the series should be the same length, check if it is a point
                if (repChart.Data[i].Point != null)
                {
                    // Add the data
                    FillCategories(chart, repChart, chartIndex, i, workbook);
                }
            }
            // Reset the next x and y cells
            ResetChartCellVariables();

            // Axis crossing is applied after both passes, once every series and point already
            // exists on the chart.
            ApplyAxisCrossing(repChart, chart);
        }

        /// <summary>
        /// Adds a series to a chart
        /// </summary>
        /// <param name="chart">Chart to add the series to</param>
        /// <param name="repChart">Report chart to add the series from</param>
        /// <param name="chartIndex">Index of the chart</param>
        /// <param name="seriesIndex">Index of the series</param>
        /// <param name="workbook">Cell data for a given chart</param>
        protected override void FillSeries(IChart chart, ReportChart repChart, int chartIndex, int seriesIndex, IChartDataWorkbook workbook)
        {
            // Get named variables for readability
            int yCell = nextY;

            // Increment next x and y cells by 2 (y cell and x cell)
            nextY += 2;

            // Get series object
            ReportChartSeries series = repChart.Data[seriesIndex];

            // Add the series to the chart
            IChartSeries newSeries = chart.ChartData.Series.Add(
                workbook.GetCell(
                    chartIndex, // As series is on the same worksheet as chart, use
                    1, // Series name cell index can be hardcoded to 1 (as the number of horizontal cells per chart is 2)
                    yCell, // Cell index depends on the number of series
                    series.Name ?? string.Empty),
                ChartType.ScatterWithMarkers);

            // Fit line may require a seperate series with a different chart type
            newSeries.Type = (repChart.FitLine != null && repChart.FitLine.Type == ReportChartFitLineType.Linear) ? ChartType.ScatterWithSmoothLinesAndMarkers : ChartType.ScatterWithMarkers;

            // Add marker style
            AddSeriesMarkerStyle(repChart, series, newSeries);

            // Add line style
            AddSeriesLineStyle(series, newSeries);

            // Add marker appearance
            AddSeriesMarkerAppearance(newSeries, series);

            // Add line appearance
            AddSeriesLineAppearance(series, newSeries);

            // Legend visibility is set per series index, so it must run after the series has been
            // added at that index.
            SetLegendEntryVisibility(repChart, chart, seriesIndex);
        }

        /// <summary>
        /// Populates the cells on a chart with point data from a report
        /// </summary>
        /// <param name="chart">Chart to add the data to</param>
        /// <param name="repChart">Report chart to add the data from</param>
        /// <param name="chartIndex">Index of the chart</param>
        /// <param name="seriesIndex">Index of the series</param>
        /// <param name="workbook">Cell data for a given chart</param>
        protected override void FillCategories(IChart chart, ReportChart repChart, int chartIndex, int seriesIndex, IChartDataWorkbook workbook)
        {
            // Get series
            IChartSeries series = chart.ChartData.Series[seriesIndex];

            // The row is always 2 as there are two rows per series; one for X axis values and one for Y axis values
            int row = 2;

            // Get the x column index
            int xCell = nextY;

            // Increment x and y cells (permanently store the cells used)
            nextY += 2;
            // Point i goes to row 2 + i in columns xCell (X) and xCell + 1 (Y); for example, with
            // xCell 3 the third point lands in row 4, columns 3 and 4. A series whose Point array
            // is null is skipped by FillValues, but its column pair is then not reserved, so later
            // series shift left.
            for (int i = 0; i < repChart.Data[seriesIndex].Point.Length; i++)
            {
                // Add the point to the series in the chart
                series.DataPoints.AddDataPointForScatterSeries(
                    workbook.GetCell(chartIndex, row, xCell, repChart.Data[seriesIndex].Point[i].X),
                    workbook.GetCell(chartIndex, row, xCell + 1, repChart.Data[seriesIndex].Point[i].Y));

                // Increment to a new row for each point
                row++;
            }
        }

        /// <summary>
        /// Adds the line appearance to the given series
        /// </summary>
        /// <param name="series">Series data to add</param>
        /// <param name="chartSeries">Powerpoint chart series to add the line appearance to</param>
        private void AddSeriesLineAppearance(ReportChartSeries series, IChartSeries chartSeries)
        {
            // Check if line should be shown or not
            if (series.Appearance.LineShow == true)
            {
                // Add line thickness
                chartSeries.Format.Line.Width = series.Appearance.LineWidth;

                // Populate line area color
                chartSeries.Format.Line.FillFormat.FillType = FillType.Solid;
                // Colour is applied only when LineShow is true; otherwise the series keeps the
                // chart type's default line.
                chartSeries.Format.Line.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(series.Appearance.LineColour);

                // - Line style is not supported by powerpoint
            }
        }

        /// <summary>
        /// Adds marker appearance to the given series
        /// </summary>
        /// <param name="chartSeries">Powerpoint chart series to add the marker appearance to</param>
        /// <param name="series">Series data to add</param>
        private void AddSeriesMarkerAppearance(IChartSeries chartSeries, ReportChartSeries series)
        {
            // Add marker symbol
            chartSeries.Marker.Symbol = (MarkerStyleType)Enum.Parse(typeof(MarkerStyleType), series.Appearance.Marker.ToString());

            // Check to see if the symbol is just 'None'
            if (series.Appearance.Marker != ReportChartSeriesAppearanceMarker.None)
            {
                // Add marker size
                chartSeries.Marker.Size = (int)series.Appearance.MarkerSize;

                // Add marker fill (incorrectly worded on powerpoint; actually the solid area fill)
                chartSeries.Marker.Format.Fill.FillType = FillType.Solid;
                // Both the marker line and the marker fill take MarkerColour, so the border and
                // the inside of the marker are always the same colour.
                chartSeries.Marker.Format.Line.FillFormat.SolidFillColor.Color = ReportHelpers.ParseColor(series.Appearance.MarkerColour);

                // Add border color
                chartSeries.Marker.Format.Line.FillFormat.FillType = FillType.Solid;
                // The fill types are set before the colours are read back by the renderer; each
                // colour assignment pairs with the FillType set on the other format, and both must
                // stay Solid for both colours to show.
                chartSeries.Marker.Format.Fill.SolidFillColor.Color = ReportHelpers.ParseColor(series.Appearance.MarkerColour);
            }
        }

        /// <summary>
        /// Adds the line style to the given series
        /// </summary>
        /// <param name="series">Series data to add</param>
        /// <param name="chartSeries">Powerpoint chart series to add the line style to</param>
        private void AddSeriesLineStyle(ReportChartSeries series, IChartSeries chartSeries)
        {
            // Check if a chart type was specified
            if (series.Appearance.LineDashTypeSpecified == true)
            {
                // Map the actual line style
                switch (series.Appearance.LineDashType)
                {
                    // This mapping is only applied when LineDashTypeSpecified is true; an
                    // unspecified dash type leaves the series' existing dash style untouched.
                    case ReportChartSeriesAppearanceLineDashType.Solid:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.Solid;
                        break;
                    case ReportChartSeriesAppearanceLineDashType.Dash:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.Dash;
                        break;
                    // The numeric enum names map to PowerPoint styles by position in this switch:
                    // Two to Dot, Five to DashDot, Ten to SystemDashDotDot.
                    case ReportChartSeriesAppearanceLineDashType.Two:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.Dot;
                        break;
                    case ReportChartSeriesAppearanceLineDashType.Five:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.DashDot;
                        break;
                    case ReportChartSeriesAppearanceLineDashType.Ten:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.SystemDashDotDot;
                        break;
                    // Any value not listed falls back to NotDefined rather than keeping the
                    // previous style.
                    default:
                        chartSeries.Format.Line.DashStyle = LineDashStyle.NotDefined;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the marker style to the given series
        /// </summary>
        /// <param name="repChart">Report chart the series belongs to</param>
        /// <param name="series">Series data to add</param>
        /// <param name="chartSeries">Powerpoint chart series to add the marker style to</param>
        private void AddSeriesMarkerStyle(ReportChart repChart, ReportChartSeries series, IChartSeries chartSeries)
        {
            // Fit line series should not show marker unless a marker is specified AND should have tiny marker sizes
            if (series.Type == ReportChartSeriesType.FitLine)
            {
                // Check for exponential fit and modify accordingly
                if (repChart.FitLine.Type == ReportChartFitLineType.Exponential)
                {
                    // Show no marker style
                    chartSeries.Type = ChartType.ScatterWithSmoothLines;
                    // Returning here stops the logarithmic check; an exponential fit keeps smooth
                    // lines with no markers.
                    return;
                }
                // Also no shape for pointed lines
                if (repChart.FitLine.Type == ReportChartFitLineType.Logarithmic)
                {
                    // This runs after FillSeries has set the type from the linear fit check, so it
                    // overrides that type for logarithmic fit series.
                    chartSeries.Type = ChartType.ScatterWithStraightLines;
                }
            }
        }

        /// <summary>
        /// Resets chart next x and y cell variables
        /// </summary>
        private void ResetChartCellVariables()
        {
            // nextY is instance state shared by FillSeries and FillCategories; without this reset
            // a second pass or a second chart would start at shifted columns.
            nextY = 1;
        }
        #endregion
    }
}
