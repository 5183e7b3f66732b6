using System.Drawing;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Charts;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion;
using BackgroundMode = Aspose.Cells.Charts.BackgroundMode;
using Chart = Aspose.Cells.Charts.Chart;
using Series = Aspose.Cells.Charts.Series;
using LineCapType = Aspose.Cells.Drawing.LineCapType;

namespace ReportExport
{
    /// <summary>
    /// Turns a report chart into a worksheet chart; subclasses decide how each series is bound to
    /// the cells written by WriteSeriesData.
    /// </summary>
    internal abstract class ReportChartWriter : ReportElementWriter
    {
        /// <summary>
        /// One entry per series in the chart being written, indexed like xmlChart.Data; series
        /// skipped for this target leave a null entry.
        /// </summary>
        protected SeriesCellRanges[] SeriesRanges;

        #region Internal Methods

        protected abstract void WriteSeries (
            Worksheet worksheet,
            SheetLayoutState exportContext,
            ReportChart xmlChart,
            int seriesIndex,
            Chart chartObject);

        /// <summary>
        /// Adds the specified chart to the worksheet.
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="exportContext">Export context.</param>
        /// <param name="elementInfo">Report element.</param>
        internal override void WriteElement (
            Worksheet worksheet,
            SheetLayoutState exportContext,
            BaseReportElement elementInfo)
        {
            // Check the arguments
            ReportHelpers.RequireNotNull(worksheet, "worksheet");
            ReportHelpers.RequireNotNull(exportContext, "exportContext");
            ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            // TASK 1: Get chart to render
            var xmlChart = (ReportChart)elementInfo;

            // TASK 2: Decide worksheet rows to position chart
            ReportChartBuilder.PrepareChartLayout(
                xmlChart,
                exportContext,
                worksheet.Cells.StandardHeightPixels);

            // TASK 3: Get type of chart
            var chartType = ReportChartBuilder.GetChartType(xmlChart);

            // TASK 4: Determine chart height and width
            bool chartHasUserDefinedHeight = ReportChartBuilder.IsPointUnit(xmlChart.Height);
            bool chartHasUserDefinedWidth = ReportChartBuilder.IsPointUnit(xmlChart.Width);

            // A missing dimension gives a span of one row or column, so the chart still gets a
            // non-empty anchor.
            int height = ReportChartBuilder.ParseDimension(xmlChart.Height) ?? 1;
            int width = ReportChartBuilder.ParseDimension(xmlChart.Width) ?? 1;

            // TASK 5: Add chart to worksheet
            var chartIndex = worksheet.Charts.Add(
                chartType,
                exportContext.ChartBaseRow,
                exportContext.LastElementEndColumn,
                exportContext.ChartBaseRow +
                    (chartHasUserDefinedHeight ? ReportChartBuilder.ToRowCount(height, worksheet.Cells.StandardHeightPixels) : height),
                exportContext.LastElementEndColumn +
                    (chartHasUserDefinedWidth ? ReportChartBuilder.ToColumnCount(width) : width));

            // TASK 6: Register chart location
            exportContext.AddChartLocation();

            // TASK 7: Adjust last width in groups override
            if (ReportChartBuilder.ParseDimension(xmlChart.Width) == null)
            {
                // A null entry records that this chart had no width at all, which differs from a
                // width given in non-point units.
                exportContext.RowHeights.Add(chartIndex, null);
            }
            else if (chartHasUserDefinedWidth)
            {
                // Use preferred span as end
                exportContext.RowHeights.Add(chartIndex, width);
            }

            // TASK 8: Elaborate on chart for next tasks
            var chartObject = worksheet.Charts[chartIndex];

            // TASK 9: Add watermark if specified
            if (!string.IsNullOrEmpty (xmlChart.WatermarkText))
            {
                ReportChartBuilder.ApplyWatermark (chartObject, xmlChart);
            }

            // TASK 10: Plot hidden cells too, so that hidden data is still plotted
            chartObject.PlotVisibleCells = false;

            // TASK 11: Adjust chart width
            if (chartHasUserDefinedWidth)
            {
                // The anchor span was rounded to whole rows and columns, so the exact point size
                // is set again here.
                chartObject.ChartObject.Width = width;
            }

            // TASK 12: Adjust chart height
            if (chartHasUserDefinedHeight)
            {
                chartObject.ChartObject.Height = height;
            }

            // TASK 13: Set chart title
            SetChartTitle (exportContext, xmlChart, chartObject);

            // TASK 14: Set chart ID (tag)
            chartObject.Name = xmlChart.Id;

            // TASK 15: Set chart plot background
            SetChartPlotBackground (xmlChart, chartObject);

            // TASK 16: Add series
            SeriesRanges = new SeriesCellRanges[xmlChart.Data.Length];
            // Series are written in order, and each one moves the shared row and column cursors in
            // exportContext, so later series depend on earlier ones.
            for (int i = 0; i < xmlChart.Data.Length; i++)
            {
                // Get chart series
                ReportChartSeries series = xmlChart.Data[i];

                // Process only series required for this type of output
                if (ShouldProcessSeries (exportContext, series))
                {
                    // Must run after the chart is created and SeriesRanges is sized, because
                    // WriteSeriesData fills SeriesRanges[i].
                    WriteSeries (
                        worksheet,
                        exportContext,
                        xmlChart,
                        i, // seriesIndex
                        chartObject);
                }
            }

            // TASK 16: Hide chart area border
            chartObject.ChartArea.Border.IsVisible = xmlChart.ShowBorderSpecified && xmlChart.ShowBorder;

            // TASK 17: Apply legend settings
            ReportChartBuilder.ApplyLegend (chartObject, xmlChart, exportContext);

            // TASK 18: Apply axis settings
            ReportChartBuilder.ApplyAxes (chartObject, xmlChart, exportContext);

            // TASK 19: Set up next position, since Aspose doesn't do it for us
            SetupNextPosition (exportContext, xmlChart);
        }

        private static void SetChartTitle(SheetLayoutState exportContext,
            ReportChart xmlChart,
            Chart chartObject)
        {
            // TASK 13: Set chart title
            if (!xmlChart.ShowTitleSpecified || xmlChart.ShowTitle)
            {
                // The title shows unless ShowTitle was given explicitly as false.
                chartObject.Title.Text = xmlChart.Title;
                // Keeps the chart's current font when the context gives no font name.
                chartObject.Title.Font.Name = exportContext.GetFontNameOrDefault(chartObject.Title.Font.Name);
                chartObject.Title.Font.DoubleSize = exportContext.DefaultFontSize;
            }
            else
            {
                chartObject.Title.IsVisible = false;
            }
        }

        private static void SetChartPlotBackground(
            ReportChart xmlChart,
            Chart chartObject)
        {
            // Default set to white for all chart types requiring plot background (including scatter, even invisible)
            var backgroundMainColor = !string.IsNullOrEmpty(xmlChart.PlotAreaFillColour)
                ? ReportHelpers.ParseColor(xmlChart.PlotAreaFillColour)
                : Color.White;

            // Set chart area background color
            chartObject.ChartArea.Area.ForegroundColor = backgroundMainColor;

            // Set plot area background color
            chartObject.PlotArea.Area.ForegroundColor = backgroundMainColor;
        }

        private static void SetupNextPosition(SheetLayoutState exportContext, ReportChart xmlChart)
        {
            // TASK 19: Set up next position
            exportContext.CurrentCellRow = exportContext.MaxCurrentCellRow;

            // Moves the column cursor past this chart so the next element in the same set starts
            // to its right.
            exportContext.LastElementEndColumn += ReportHelpers.ComputeChartRows(xmlChart);

            // MC-819: remember last element end column so that next elements
            //         in the same set can be showcased in the correct columns
            //         rather than moved to the right as usual
            exportContext.CurrentColumn = exportContext.LastElementEndColumn;

            // Height of this element in rows; the set keeps the tallest element so the next set
            // starts below all of them.
            var rowHeight = exportContext.CurrentCellRow - exportContext.LastElementStartRow;
            if (rowHeight > exportContext.CurrentElementSetHeight)
                exportContext.CurrentElementSetHeight = rowHeight;
        }

        private bool ShouldProcessSeries (SheetLayoutState exportContext, ReportChartSeries series)
        {
            // Series with no target appear in every output; Print and ReportWeb series appear only
            // in the matching export target.
            return (series.Target == ReportChartSeriesTarget.None) ||
                   ((series.Target == ReportChartSeriesTarget.Print) &&
                         (exportContext.Target == TargetType.Export)) ||
                   ((series.Target == ReportChartSeriesTarget.ReportWeb) &&
                         (exportContext.Target == TargetType.Preview));
        }

        #endregion Internal Methods

        #region Protected Methods

        protected void WriteSeriesData (
            Worksheet worksheet,
            SheetLayoutState exportContext,
            ReportChart xmlChart,
            int seriesIndex)
        {
            ReportChartSeries series = xmlChart.Data[seriesIndex];

            // MC-1084: if data has any point with an error, we must use 4 cells per column
            var hasErrorValues = series.Point?.Any(point => 
                point.ErrorBothSpecified || 
                    point.ErrorPlusSpecified || 
                    point.ErrorMinusSpecified) == true;
            // With error values each point takes four cells (X, Y, plus error, minus error)
            // instead of two.
            int cellsPerColumn = hasErrorValues ? 4 : 2;

            // TASK 0: Lay out the series cells
            ReportChartBuilder.LayoutSeries(exportContext, series, cellsPerColumn);

            // Shared position state: header and point writes move it, and it is read both before
            // and after the points to record the cell ranges.
            var cursor = new SeriesCursor();

            // TASK 0.1: Store starting column-row positions
            ReportChartBuilder.AdvanceSeriesCursor(series, exportContext, cursor);

            ReportChartBuilder.WriteSeriesHeaders(
                worksheet,
                exportContext,
                xmlChart,
                cursor,
                series,
                hasErrorValues);

            // Start positions must be stored after the headers are written, or the ranges would
            // include the header cells.
            SeriesRanges[seriesIndex] = new SeriesCellRanges();
            var ranges = SeriesRanges[seriesIndex];

            StoreStartPositions(ranges, cursor);

            // TASK 1: Write values
            if (series.Point != null)
            {
                foreach (var point in series.Point)
                {
                    ReportChartBuilder.WriteXyPoint(
                        worksheet,
                        exportContext,
                        xmlChart,
                        cursor,
                        point,
                        series,
                        hasErrorValues);
                }
            }

            // TASK 2: Store ending column and row for all series
            StoreEndPositions(ranges, cursor);

            // TASK 3: Apply borders at the end of visible series
            if (!series.Hidden && series.Point != null)
            {
                // Only visible series with points get borders; a hidden series leaves none.
                ReportChartBuilder.ApplySeriesEndBorders(worksheet, series, ranges);
            }

            // TASK 4: Increment hidden counter if hidden
            if (series.Hidden)
            {
                exportContext.CurrentCellRowHidden++;
            }

            // TASK 5: If orientation is rows, increment exportContext CurrentCellRow by total numeric rows
            if (series.Orientation == ReportChartSeriesOrientation.Rows)
            {
                // A row-oriented series takes cellsPerColumn rows, so the next series starts below
                // it, e.g. 4 rows when errors are present.
                exportContext.CurrentCellRow += cellsPerColumn;
            }

            // TASK 6: Set max row - important since we don't know row for last series in chart
            if (exportContext.CurrentCellRow > exportContext.MaxCurrentCellRow)
            {
                // The highest row reached so far becomes the chart's next row after the last
                // series; see SetupNextPosition.
                exportContext.MaxCurrentCellRow = exportContext.CurrentCellRow;
            }

            // TASK 7: Initialize count of hidden in next progression if hidden (MC-819)
            if (series.Hidden)
            {
                // Hidden series still use cells, so the count of hidden columns grows by the same
                // 2 or 4 cells.
                exportContext.HiddenColumnsCount += cellsPerColumn;

                // Only non-floating row series update the maximum hidden row count.
                if (series.Orientation == ReportChartSeriesOrientation.Rows &&
                    series.Float == false
                    &&
                    exportContext.CurrentCellRowHidden >
                        exportContext.MaxCurrentCellRowHidden) // Update maximum count of horizontal cells for hidden cells
                    exportContext.MaxCurrentCellRowHidden = exportContext.CurrentCellRowHidden;

                // Resets the count so the next hidden series starts from zero.
                exportContext.CurrentCellRowHidden = 0;
            }
        }

        #endregion Protected Methods

        #region Private Methods

        private static void StoreEndPositions(SeriesCellRanges ranges, SeriesCursor cursor)
        {
            ranges.SeriesXEndCellColumn = cursor.CurrentSeriesXColumn;
            ranges.SeriesXEndCellRow = cursor.CurrentSeriesXRow;
            ranges.SeriesYEndCellColumn = cursor.CurrentSeriesYColumn;
            ranges.SeriesYEndCellRow = cursor.CurrentSeriesYRow;
            ranges.SeriesErrorPlusEndCellColumn = cursor.CurrentSeriesErrorPlusColumn;
            ranges.SeriesErrorPlusEndCellRow = cursor.CurrentSeriesErrorPlusRow;
            ranges.SeriesErrorMinusEndCellColumn = cursor.CurrentSeriesErrorMinusColumn;
            ranges.SeriesErrorMinusEndCellRow = cursor.CurrentSeriesErrorMinusRow;
        }

        private static void StoreStartPositions(SeriesCellRanges ranges, SeriesCursor cursor)
        {
            ranges.SeriesXStartCellColumn = cursor.CurrentSeriesXColumn;
            ranges.SeriesXStartCellRow = cursor.CurrentSeriesXRow;
            ranges.SeriesYStartCellColumn = cursor.CurrentSeriesYColumn;
            ranges.SeriesYStartCellRow = cursor.CurrentSeriesYRow;
            ranges.SeriesErrorPlusStartCellColumn = cursor.CurrentSeriesErrorPlusColumn;
            ranges.SeriesErrorPlusStartCellRow = cursor.CurrentSeriesErrorPlusRow;
            ranges.SeriesErrorMinusStartCellColumn = cursor.CurrentSeriesErrorMinusColumn;
            ranges.SeriesErrorMinusStartCellRow = cursor.CurrentSeriesErrorMinusRow;
        }

        /// <summary>
        /// Chart series legend.
        /// </summary>
        protected void ApplyLegendEntryVisibility (ReportChart xmlChart, LegendEntry chartLegend, int seriesIndex)
        {
            var isDeletedLabel = false;
            if (xmlChart.Data[seriesIndex].ShowLegendSpecified)
            {
                isDeletedLabel = xmlChart.Data[seriesIndex].ShowLegend == false;
            }

            // A series with no ShowLegend setting keeps its legend entry.
            chartLegend.IsDeleted = isDeletedLabel;
            if (isDeletedLabel)
            {
                // As well as deleting the entry, its text and background are made transparent.
                chartLegend.IsTextNoFill = true;
                chartLegend.BackgroundMode = BackgroundMode.Transparent;
                chartLegend.Font.Color = Color.Transparent;
            }
        }

        protected void ApplyErrorBars (
            int seriesIndex,
            ReportChartSeries currentSeries,
            Series currentSeriesObject)
        {
            // MC-1124 set custom style for error bars (if any has error)
            var hasErrorValues = currentSeries.Point?.Any(point => 
                point.ErrorBothSpecified || 
                point.ErrorPlusSpecified || 
                point.ErrorMinusSpecified) == true;

            // Error bars are set for the whole series when any one point has an error value; the
            // other points use whatever their error cells hold.
            if (hasErrorValues)
            {
                currentSeriesObject.YErrorBar.ShowMarkerTTop = true;
                currentSeriesObject.YErrorBar.Color =
                    !string.IsNullOrEmpty(currentSeries.Appearance.ErrorBarColor)
                    ? ReportHelpers.ParseColor(currentSeries.Appearance.ErrorBarColor)
                    : Color.Black;
                // Fixed 1 pt weight with round caps, showing both plus and minus directions.
                currentSeriesObject.YErrorBar.WeightPt = 1;
                currentSeriesObject.YErrorBar.CapType = LineCapType.Round;
                currentSeriesObject.YErrorBar.DisplayType = ErrorBarDisplayType.Both;
                currentSeriesObject.YErrorBar.Type = ErrorBarType.Custom;
                // Depends on SeriesRanges[seriesIndex] already being filled by WriteSeriesData for
                // this series.
                currentSeriesObject.YErrorBar.PlusValue = SeriesRanges[seriesIndex].ErrorPlusRange;
                currentSeriesObject.YErrorBar.MinusValue = SeriesRanges[seriesIndex].ErrorMinusRange;
            }
        }

        protected static void ApplySeriesName (Series currentSeriesObject,
            ReportChartSeries currentSeries)
        {
            currentSeriesObject.Name = currentSeries.Name;
        }
        #endregion Private Methods
    }
}
