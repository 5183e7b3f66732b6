/*
 * Builds the pieces of an Excel chart and the worksheet tables that hold its data with
 * Aspose.Cells, working from a ReportChart description. PrepareChartLayout, LayoutSeries and
 * AdvanceSeriesCursor share cursor fields on SheetLayoutState: the first reserves rows for the
 * chart, the second places each series table beside or below the last visible object, and the
 * third moves the cell positions held in a SeriesCursor. For each series, WriteSeriesHeaders runs
 * before WriteXyPoint, and every write moves the cursor forward. ApplyAxes, ApplyLegend and
 * ApplyWatermark style the chart object itself. The helpers at the end parse "N" or "Npt" size
 * strings and turn points into row or column counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Charts;
using Aspose.Cells.Drawing;
using Chart = Aspose.Cells.Charts.Chart;
using NormeRex.Data.Xml;
using ChartType = Aspose.Cells.Charts.ChartType;
using FillType = Aspose.Cells.Drawing.FillType;

namespace ReportExport
{
    /// <summary>
    /// Holds no state of its own; all changing layout state lives in the SheetLayoutState passed to
    /// each method.
    /// </summary>
    internal static class ReportChartBuilder
    {
        /// <summary>
        /// Suffix that marks a dimension given in points; a bare integer is read as a row or column
        /// count instead.
        /// </summary>
        private const string UnitPointsAbbreviation = "pt";

        /// <summary>
        /// Adds a text-effect shape carrying the watermark text over the chart, using a fixed font
        /// size, position and extent, then sets its fill transparency.
        /// </summary>
        internal static void ApplyWatermark(Chart chart, ReportChart reportChart)
        {
            var watermarkShape = chart.Shapes.AddTextEffectInChart(MsoPresetTextEffect.TextEffect2, reportChart.WatermarkText,
                WatermarkSettingsBase.WatermarkFontName, 50, false, false, 1200, 500, 2000, 3000);

            watermarkShape.Fill.FillType = FillType.Solid;
            var fill = watermarkShape.Fill;

            // Values inside the closed range 0..1 are kept, so both 0 and 1 pass; anything else,
            // such as 1.5 or -0.2, falls back to 0.9.
            fill.Transparency = reportChart.WatermarkTransparency >= 0 && reportChart.WatermarkTransparency <= 1
                ? reportChart.WatermarkTransparency
                : 0.9;
        }

        /// <summary>
        /// Point charts with a linear fit line become scatter charts connected by curves with
        /// markers, and all other point charts become plain scatter. Bar maps to Column, and any
        /// other type throws NotImplementedException.
        /// </summary>
        internal static ChartType GetChartType(ReportChart reportChart)
        {
            switch (reportChart.Type)
            {
                case ReportChartType.Point:
                    return reportChart.FitLine != null && reportChart.FitLine.Type == ReportChartFitLineType.Linear
                        ? ChartType.ScatterConnectedByCurvesWithDataMarker
                        : ChartType.Scatter;
                case ReportChartType.Bar:
                    return ChartType.Column;
                default:
                    throw new NotImplementedException(
                        $"Type of chart {reportChart.Type} hasn't been implemented yet");
            }
        }

        /// <summary>
        /// Fixes the chart's anchor row and column on the context and reserves rows for its height.
        /// It then sets the "last visible object" box that LayoutSeries uses to place the first
        /// series table. maxB is the divisor that turns a height in points into rows.
        /// </summary>
        internal static void PrepareChartLayout(ReportChart reportChart,
            SheetLayoutState context, int maxB)
        {
            context.ChartBaseRow = context.CurrentCellRow;
            context.CurrentColumn = context.LastElementEndColumn;

            context.LastElementStartRow = context.CurrentCellRow;

            //Height
            var isHeightInPoints = IsPointUnit(reportChart.Height);
            // Height must parse; when ParseDimension returns null, .Value throws
            // InvalidOperationException.
            var height = ParseDimension(reportChart.Height).Value;
            // Example: "100pt" with maxB 15 gives ToRowCount(100, 15) = 7, and "12" gives 12 rows
            // as written.
            var rowHeight = isHeightInPoints ? ToRowCount(height, maxB) : height;

            context.MaxCurrentCellRow = context.CurrentCellRow + rowHeight;

            //find currently max point
            var maxPointsStructureHeight = rowHeight;
            // Only the leading run of visible floating series counts, because those tables sit
            // beside the chart and can be taller than it. Hidden series are skipped, and the first
            // visible non-floating series stops the scan. Example: a 10-row chart followed by a
            // floating row-oriented series of 12 points gives a height of 13.
            foreach (var serie in reportChart.Data)
            {
                if (serie.Hidden)
                {
                    continue;
                }

                if (!serie.Float)
                {
                    break;
                }

                // Column-oriented series use 2 rows, one for X and one for Y, as
                // AdvanceSeriesCursor lays them out. Row-oriented series use one row per point
                // plus the header row, or just 1 row when Point is null.
                var serieMaxPointsStructureHeight = serie.Orientation == ReportChartSeriesOrientation.Columns ? 2 : serie.Point != null ? serie.Point.Length + 1 : 1; //+1 because of title

                if (serieMaxPointsStructureHeight > maxPointsStructureHeight)
                {
                    maxPointsStructureHeight = serieMaxPointsStructureHeight;
                }
            }

            // The base column is 0 because LayoutSeries adds LastElementEndColumn to it when it
            // places a floating series.
            context.LastVisibleObjectBaseRow = context.CurrentCellRow;
            context.LastVisibleChartObjectBaseColumn = 0;
            var isWidthInPoints = IsPointUnit(reportChart.Width);
            // An empty or unparseable width falls back to 4 columns. A width in points goes
            // through ToColumnCount, so "300pt" gives 36 columns.
            var width = ParseDimension(reportChart.Width) ?? 4; //4 - default width
            context.LastVisibleChartObjectWidth = isWidthInPoints ? ToColumnCount(width) : width;
            context.LastVisibleChartObjectHeight = maxPointsStructureHeight;
        }

        /// <summary>
        /// Both an x and a y axis entry must exist, or First throws InvalidOperationException.
        /// AdjustLogAxisBounds runs first because it rewrites Min and Max, which SetMinMax reads.
        /// Crossing is set last because GetMinimalAxisValue reads the MinValue and IsLogarithmic
        /// that FormatSingleAxis has just set.
        /// </summary>
        internal static void ApplyAxes(Chart chart, ReportChart reportChart, SheetLayoutState context)
        {
            var categoryAxisData = reportChart.Axis.First(a => a.Id == ReportChartAxisID.x);
            AdjustLogAxisBounds(categoryAxisData, context);
            var valueAxisData = reportChart.Axis.First(a => a.Id == ReportChartAxisID.y);
            AdjustLogAxisBounds(valueAxisData, context);

            FormatSingleAxis(chart.CategoryAxis, categoryAxisData, context, reportChart, false);
            FormatSingleAxis(chart.ValueAxis, valueAxisData, context, reportChart, true);

            // The vertical crossing setting goes on the category axis and the horizontal one on
            // the value axis; when a setting is not specified, Automatic is used.
            FillAxisCrosses(
                reportChart.VerticalAxisCrossesSpecified
                    ? reportChart.VerticalAxisCrosses
                    : AxisCrosses.Automatic, chart.CategoryAxis, reportChart,
                reportChart.VerticalAxisCrossesValue, true);
            FillAxisCrosses(
                reportChart.HorizontalAxisCrossesSpecified
                    ? reportChart.HorizontalAxisCrosses
                    : AxisCrosses.Automatic, chart.ValueAxis,
                reportChart, reportChart.HorizontalAxisCrossesValue, false);
        }

        /// <summary>
        /// Applies title, fonts, scale type, gridlines, number format, bounds and tick units to one
        /// axis. isValueAxis changes three defaults: minor gridlines, title rotation and the
        /// size-based tick label format.
        /// </summary>
        private static void FormatSingleAxis(Axis axis, ReportChartAxis reportChartAxis, SheetLayoutState context, ReportChart reportChart, bool isValueAxis = false)
        {
            // The title is shown unless ShowTitle is both specified and false; the font size below
            // is applied either way.
            if (!reportChartAxis.ShowTitleSpecified || reportChartAxis.ShowTitle)
            {
                axis.Title.Text = reportChartAxis.Title;
                axis.Title.Font.Color = System.Drawing.Color.Black;
                axis.Title.Font.IsBold = true;
                axis.Title.Font.Name = context.GetFontNameOrDefault(axis.Title.Font.Name);
            }

            axis.Title.Font.DoubleSize = context.DefaultFontSize;

            axis.TickLabels.Font.Name = context.GetFontNameOrDefault(axis.TickLabels.Font.Name);

            axis.IsLogarithmic = reportChartAxis.Type == ReportChartAxisType.Logarithmic;
            if (axis.IsLogarithmic)
            {
                // The log base is applied only when it is specified and at least 2; otherwise the
                // axis keeps its existing base.
                if (reportChartAxis.AxisLogBaseSpecified)
                {
                    var logBase = reportChartAxis.AxisLogBase;
                    if (logBase >= 2)
                    {
                        axis.LogBase = reportChartAxis.AxisLogBase;
                    }
                }
            }

            if (reportChartAxis.ShowGridLinesMajorSpecified)
            {
                axis.MajorGridLines.IsVisible = reportChartAxis.ShowGridLinesMajor;
            }
            else
            {
                axis.MajorGridLines.IsVisible = true;
            }

            // When not specified, minor gridlines are switched on only for the category axis; the
            // value axis keeps its current setting.
            if (reportChartAxis.ShowGridLinesMinorSpecified)
            {
                axis.MinorGridLines.IsVisible = reportChartAxis.ShowGridLinesMinor;
            }
            else if (!isValueAxis)
            {
                axis.MinorGridLines.IsVisible = true;
            }

            if (isValueAxis)
            {
                axis.Title.RotationAngle = 90;
            }

            // Size presets change only the category axis tick format: Medium gives "0.##" and
            // Small gives "0". An explicit axis NumberFormat below overrides both.
            if (reportChart.SizeSpecified)
            {
                if (!isValueAxis)
                {
                    switch (reportChart.Size)
                    {
                        case ReportChartSize.Medium:
                            axis.TickLabels.NumberFormat = "0.##";
                            break;
                        case ReportChartSize.Small:
                            axis.TickLabels.NumberFormat = "0";
                            break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(reportChartAxis.NumberFormat))
            {
                axis.TickLabels.NumberFormat = reportChartAxis.NumberFormat;
            }

            // Must run after IsLogarithmic is set above, because that flag decides which bounds
            // are accepted.
            SetMinMax(axis, reportChartAxis);

            if (reportChartAxis.MinorUnitsSpecified)
            {
                axis.MinorUnit = reportChartAxis.MinorUnits;
                axis.MinorTickMark = TickMarkType.Inside;
            }

            if (reportChartAxis.MajorUnitsSpecified)
            {
                axis.MajorUnit = reportChartAxis.MajorUnits;
                axis.MajorTickMark = TickMarkType.Outside;
            }

            // This runs after the unit blocks so that hiding the scale also clears any tick marks
            // those blocks set.
            if (reportChartAxis.ShowScaleSpecified)
            {
                if (!reportChartAxis.ShowScale)
                {
                    axis.TickLabelPosition = TickLabelPositionType.None;
                    axis.MajorTickMark = TickMarkType.None;
                    axis.MinorTickMark = TickMarkType.None;
                }
            }
        }

        /// <summary>
        /// Customization bounds take priority over Min and Max. A bound that is not specified, or
        /// not valid for a log axis, falls through to the plain value. Example: on a log axis,
        /// CustomizationMin -1 with Min 5 gives MinValue 5.
        /// </summary>
        private static void SetMinMax(Axis axis, ReportChartAxis reportChartAxis)
        {
            if (reportChartAxis.CustomizationMinSpecified &&
                NumberIsValid(reportChartAxis.CustomizationMin, axis.IsLogarithmic))
            {
                axis.MinValue = reportChartAxis.CustomizationMin;
            }
            else
            {
                if (reportChartAxis.MinSpecified && NumberIsValid(reportChartAxis.Min, axis.IsLogarithmic))
                {
                    axis.MinValue = reportChartAxis.Min;
                }
            }

            if (reportChartAxis.CustomizationMaxSpecified &&
                NumberIsValid(reportChartAxis.CustomizationMax, axis.IsLogarithmic))
            {
                axis.MaxValue = reportChartAxis.CustomizationMax;
                return;
            }
            if (reportChartAxis.MaxSpecified && NumberIsValid(reportChartAxis.Max, axis.IsLogarithmic))
            {
                axis.MaxValue = reportChartAxis.Max;
            }
        }

        /// <summary>
        /// A linear axis accepts any number.
        /// </summary>
        private static bool NumberIsValid(double number, bool isLogarithmic)
        {
            return !isLogarithmic || number > 0; //Logarithm can't be equal or less than 0
        }

        /// <summary>
        /// MinimumAxisValue is applied as a Custom crossing at a computed value, not as a built-in
        /// crossing type. An enum value with no case throws ArgumentOutOfRangeException.
        /// </summary>
        private static void FillAxisCrosses(AxisCrosses axisCrosses, Axis axis, ReportChart reportChart,
            double crossesValue, bool isCategoryAxis)
        {
            switch (axisCrosses)
            {
                case AxisCrosses.Automatic:
                    axis.CrossType = CrossType.Automatic;
                    break;
                case AxisCrosses.AxisValue:
                    axis.CrossType = CrossType.Custom;
                    axis.CrossAt = crossesValue;
                    break;
                case AxisCrosses.MaximumAxisValue:
                    axis.CrossType = CrossType.Maximum;
                    break;
                case AxisCrosses.MinimumAxisValue:
                    axis.CrossType = CrossType.Custom;
                    axis.CrossAt = GetMinimalAxisValue(axis, reportChart, isCategoryAxis);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Uses the axis MinValue when one is set. A log axis without a minimum gives 0. Otherwise
        /// the result is the smallest plotted coordinate minus the absolute largest one, taken
        /// across every series, hidden ones included. Example: Y values from 2 to 10 give 2 - 10 =
        /// -8.
        /// </summary>
        private static double GetMinimalAxisValue(Axis axis, ReportChart reportChart, bool isXAxis)
        {
            if (axis.MinValue != null)
            {
                return double.Parse(axis.MinValue.ToString());
            }

            if (axis.IsLogarithmic)
            {
                return 0;
            }

            var minY = double.MaxValue; //look for min value
            var maxY = double.MinValue; //look for max value

            // X is stored as text and parsed here; Y is already a double.
            Func<ReportChartSeriesPoint, double> sign =
                isXAxis ? (point => double.Parse(point.X)) : point => point.Y;

            // Any exception in the scan gives 0. That includes an X value that does not parse, a
            // series whose Point is null, and an empty Point array, where Min throws.
            try
            {
                foreach (var serie in reportChart.Data)
                {
                    var currentMinY = serie.Point.Select(sign).Min();
                    if (currentMinY < minY)
                    {
                        minY = currentMinY;
                    }

                    var currentMaxY = serie.Point.Select(sign).Max();
                    if (currentMaxY > maxY)
                    {
                        maxY = currentMaxY;
                    }
                }

                return minY - Math.Abs(maxY);
            }
            catch (Exception) //sign has failed
            {
                return 0;
            }
        }

        /// <summary>
        /// The legend is shown unless ShowLegends is both specified and false. The position is
        /// matched by enum name, so Enum.Parse throws ArgumentException if LegendPosition has no
        /// LegendPositionType member of the same name.
        /// </summary>
        internal static void ApplyLegend(Chart chart, ReportChart reportChart, SheetLayoutState context)
        {
            if (!reportChart.ShowLegendsSpecified || reportChart.ShowLegends)
            {
                chart.ShowLegend = true;
                chart.Legend.Position = (LegendPositionType)Enum.Parse(typeof(LegendPositionType), reportChart.LegendPosition.ToString());
                chart.Legend.Font.Name = context.GetFontNameOrDefault(chart.Legend.Font.Name);
                chart.Legend.Font.DoubleSize = context.DefaultFontSize;
            }
            else
            {
                chart.ShowLegend = false;
            }
        }

        /// <summary>
        /// Sets the X, Y, plus-error and minus-error cells for the next entry of a series and moves
        /// the context forward. Row-oriented and hidden series use four adjacent columns on one
        /// row, then move one row down. Column-oriented series use four adjacent rows in one
        /// column, then move one column right.
        /// </summary>
        internal static void AdvanceSeriesCursor(ReportChartSeries reportChartSeries,
            SheetLayoutState context, SeriesCursor worksheetElements)
        {
            // Hidden series go to a separate area right of MaxColumn + HiddenColumnsCount and keep
            // their own row counter, so they never collide with visible tables.
            var columnLeftCounter = reportChartSeries.Hidden ? context.MaxColumn + context.HiddenColumnsCount : context.CurrentColumn;
            var displacement = 0;
            var rowCounter = reportChartSeries.Hidden ? context.CurrentCellRowHidden : context.CurrentCellRow;

            if (reportChartSeries.Hidden || reportChartSeries.Orientation == ReportChartSeriesOrientation.Rows)
            {
                if (reportChartSeries.Hidden)
                {
                    // Hidden entries start one column further right. Example: MaxColumn 20 with
                    // HiddenColumnsCount 0 puts X to minus-error in columns 21 to 24, while a
                    // visible row series at column 5 uses columns 5 to 8.
                    displacement++;
                }

                worksheetElements.CurrentSeriesXColumn = columnLeftCounter + displacement++;
                worksheetElements.CurrentSeriesYColumn = columnLeftCounter + displacement++;
                worksheetElements.CurrentSeriesErrorPlusColumn = columnLeftCounter + displacement++;
                worksheetElements.CurrentSeriesErrorMinusColumn = columnLeftCounter + displacement;

                worksheetElements.CurrentSeriesXRow = rowCounter;
                worksheetElements.CurrentSeriesYRow = rowCounter;
                worksheetElements.CurrentSeriesErrorPlusRow = rowCounter;
                worksheetElements.CurrentSeriesErrorMinusRow = rowCounter;

                if (reportChartSeries.Hidden)
                {
                    context.CurrentCellRowHidden++;
                }
                else
                {
                    context.CurrentCellRow++;
                }

                return;
            }

            // Column orientation: X at rowCounter, Y one row below, errors in the next two rows,
            // all in the current column.
            worksheetElements.CurrentSeriesXRow = rowCounter + displacement++;
            worksheetElements.CurrentSeriesYRow = rowCounter + displacement++;
            worksheetElements.CurrentSeriesErrorPlusRow = rowCounter + displacement++;
            worksheetElements.CurrentSeriesErrorMinusRow = rowCounter + displacement;

            worksheetElements.CurrentSeriesXColumn = columnLeftCounter;
            worksheetElements.CurrentSeriesYColumn = columnLeftCounter;
            worksheetElements.CurrentSeriesErrorPlusColumn = columnLeftCounter;
            worksheetElements.CurrentSeriesErrorMinusColumn = columnLeftCounter;

            context.CurrentColumn++;
        }

        /// <summary>
        /// Picks the start cell of the next series table relative to the last visible object, which
        /// is either the chart or the previous visible series. A visible series then becomes the
        /// new reference box, and a hidden one leaves the box unchanged.
        /// </summary>
        internal static void LayoutSeries(SheetLayoutState context, ReportChartSeries reportChartSeries,
            int lastRowIndex)
        {
            context.CurrentColumn = context.LastElementEndColumn;

            if (reportChartSeries.Float)
            {
                // A floating series starts on the same base row, one spacer column right of the
                // previous box.
                context.CurrentCellRow = context.LastVisibleObjectBaseRow;
                context.CurrentColumn = context.LastElementEndColumn + context.LastVisibleChartObjectBaseColumn + context.LastVisibleChartObjectWidth + 1;
            }
            else
            {
                // A non-floating series starts one spacer row below the previous box. Example:
                // base row 10 and height 15 give row 26.
                context.CurrentCellRow = context.LastVisibleObjectBaseRow + context.LastVisibleChartObjectHeight + 1;
                context.CurrentColumn = context.LastElementEndColumn;
            }

            if (!reportChartSeries.Hidden)
            {
                context.LastVisibleObjectBaseRow = context.CurrentCellRow;
                context.LastVisibleChartObjectBaseColumn = context.CurrentColumn;

                // Column-oriented tables are points + 1 columns wide (header plus one column per
                // point) and lastRowIndex high; row-oriented tables swap the two.
                if (reportChartSeries.Orientation == ReportChartSeriesOrientation.Columns)
                {
                    context.LastVisibleChartObjectWidth = reportChartSeries.Point != null ? reportChartSeries.Point.Length + 1 : 1;
                    context.LastVisibleChartObjectHeight = lastRowIndex;
                }
                else
                {
                    context.LastVisibleChartObjectWidth = lastRowIndex;
                    context.LastVisibleChartObjectHeight =
                        reportChartSeries.Point != null ? reportChartSeries.Point.Length + 1 : 1;
                }
            }
        }

        /// <summary>
        /// Closes the table edge at the series' end cells: a bottom border for row-oriented series
        /// and a right border for column-oriented ones.
        /// </summary>
        internal static void ApplySeriesEndBorders(Worksheet worksheet, ReportChartSeries reportChartSeries,
            SeriesCellRanges worksheetElements)
        {
            if (reportChartSeries.Orientation == ReportChartSeriesOrientation.Rows)
            {
                PutBorders(worksheet.Cells[worksheetElements.SeriesXEndCellRow, worksheetElements.SeriesXEndCellColumn],
                    BorderType.BottomBorder);
                PutBorders(worksheet.Cells[worksheetElements.SeriesYEndCellRow, worksheetElements.SeriesYEndCellColumn],
                    BorderType.BottomBorder);
            }
            else
            {
                PutBorders(worksheet.Cells[worksheetElements.SeriesXEndCellRow, worksheetElements.SeriesXEndCellColumn],
                    BorderType.RightBorder);
                PutBorders(worksheet.Cells[worksheetElements.SeriesYEndCellRow, worksheetElements.SeriesYEndCellColumn],
                    BorderType.RightBorder);
            }
        }

        /// <summary>
        /// Writes one point's X and Y, plus its error values when isPointWithError is set, at the
        /// cursor cells. It then moves the cursor unless this is the series' last point.
        /// </summary>
        internal static void WriteXyPoint(Worksheet worksheet, SheetLayoutState context,
            ReportChart reportChart, SeriesCursor worksheetElements, ReportChartSeriesPoint currentPoint,
            ReportChartSeries reportChartSeries, bool isPointWithError)
        {
            var xCell = worksheet.Cells[worksheetElements.CurrentSeriesXRow,
                worksheetElements.CurrentSeriesXColumn];
            FillCell(xCell,
                currentPoint.X.ToString(CultureInfo.InvariantCulture));
            // Passing !Hidden leaves hidden series cells without borders and in
            // ReportConstants.DefaultColor, as FormatDataCell shows.
            FormatDataCell(xCell, isHeader: false, reportChartSeries.Orientation,
                isNotFirstPoint: !reportChartSeries.Hidden);

            var yCell = worksheet.Cells[worksheetElements.CurrentSeriesYRow,
                worksheetElements.CurrentSeriesYColumn];
            FillCell(yCell, currentPoint.Y.ToString(CultureInfo.InvariantCulture));
            FormatDataCell(yCell, isHeader: false, reportChartSeries.Orientation,
                isNotFirstPoint: !reportChartSeries.Hidden);

            context.RecordCustomFontRow(0);

            if (isPointWithError)
            {
                // ErrorBoth sets both sides first, and a specified ErrorPlus or ErrorMinus then
                // overrides its side; sides left unspecified stay 0. Example: ErrorBoth 2 with
                // ErrorMinus 0.5 gives plus 2 and minus 0.5.
                double errorPlus = 0, errorMinus = 0;
                if (currentPoint.ErrorBothSpecified)
                {
                    errorPlus = errorMinus = currentPoint.ErrorBoth;
                }

                if (currentPoint.ErrorPlusSpecified)
                {
                    errorPlus = currentPoint.ErrorPlus;
                }

                if (currentPoint.ErrorMinusSpecified)
                {
                    errorMinus = currentPoint.ErrorMinus;
                }

                var yCellErrorPlus = worksheet.Cells[worksheetElements.CurrentSeriesErrorPlusRow,
                    worksheetElements.CurrentSeriesErrorPlusColumn];
                FillCell(yCellErrorPlus, errorPlus.ToString(CultureInfo.InvariantCulture));
                FormatDataCell(yCellErrorPlus, isHeader: false, reportChartSeries.Orientation,
                    isNotFirstPoint: !reportChartSeries.Hidden);

                var yCellErrorMinus = worksheet.Cells[worksheetElements.CurrentSeriesErrorMinusRow,
                    worksheetElements.CurrentSeriesErrorMinusColumn];
                FillCell(yCellErrorMinus, errorMinus.ToString(CultureInfo.InvariantCulture));
                FormatDataCell(yCellErrorMinus, isHeader: false, reportChartSeries.Orientation,
                    isNotFirstPoint: !reportChartSeries.Hidden);
            }

            // The point is compared with the last element of Point using !=; when they match, the
            // cursor is left in place.
            if (currentPoint != reportChartSeries.Point[reportChartSeries.Point.Length - 1]) //not the last point
            {
                AdvanceSeriesCursor(reportChartSeries, context, worksheetElements);
            }
        }

        /// <summary>
        /// Writes the x and y axis titles as header cells, plus the fixed "Plus error" and "Minus
        /// error" labels when errors are shown. It must run before the series' points, because its
        /// final cursor move is what puts the first point after the header. Both x and y axis
        /// entries must exist.
        /// </summary>
        internal static void WriteSeriesHeaders(Worksheet worksheet, SheetLayoutState context,
            ReportChart reportChart, SeriesCursor worksheetElements, ReportChartSeries reportChartSeries,
            bool isPointWithError)
        {
            var xHeader = worksheet.Cells[worksheetElements.CurrentSeriesXRow,
                worksheetElements.CurrentSeriesXColumn];
            FillCell(xHeader, reportChart.Axis.First(a => a.Id == ReportChartAxisID.x).Title);
            FormatDataCell(xHeader, isHeader: true, reportChartSeries.Orientation,
                isNotFirstPoint: !reportChartSeries.Hidden);

            var yHeader = worksheet.Cells[worksheetElements.CurrentSeriesYRow,
                worksheetElements.CurrentSeriesYColumn];
            FillCell(yHeader, reportChart.Axis.First(a => a.Id == ReportChartAxisID.y).Title);
            FormatDataCell(yHeader, isHeader: true, reportChartSeries.Orientation,
                isNotFirstPoint: !reportChartSeries.Hidden);

            context.RecordCustomFontRow(0);

            if (isPointWithError)
            {
                var yHeaderErrorPlus = worksheet.Cells[worksheetElements.CurrentSeriesErrorPlusRow,
                    worksheetElements.CurrentSeriesErrorPlusColumn];
                FillCell(yHeaderErrorPlus, "Plus error");
                FormatDataCell(yHeaderErrorPlus, isHeader: true, reportChartSeries.Orientation,
                    isNotFirstPoint: !reportChartSeries.Hidden);

                var yHeaderErrorMinus = worksheet.Cells[worksheetElements.CurrentSeriesErrorMinusRow,
                    worksheetElements.CurrentSeriesErrorMinusColumn];
                FillCell(yHeaderErrorMinus, "Minus error");
                FormatDataCell(yHeaderErrorMinus, isHeader: true, reportChartSeries.Orientation,
                    isNotFirstPoint: !reportChartSeries.Hidden);
            }

            //need to displace
            AdvanceSeriesCursor(reportChartSeries, context, worksheetElements);
        }

        /// <summary>
        /// Accepts a bare integer, such as "12", or an integer followed by "pt", such as "100pt" or
        /// "100 pt". Null, empty or other text gives null. Trailing spaces after the suffix, as in
        /// "100pt ", fail the first EndsWith check and also give null. Despite the parameter name,
        /// it is also used for heights.
        /// </summary>
        internal static int? ParseDimension(string width)
        {
            if (string.IsNullOrEmpty(width))
            {
                return null;
            }

            if (int.TryParse(width, out var isWidthInt))
            {
                return isWidthInt;
            }

            if (width.EndsWith(UnitPointsAbbreviation))
            {
                var widthNumberString = width.TrimEnd();
                if (widthNumberString.EndsWith(UnitPointsAbbreviation))
                {
                    widthNumberString = widthNumberString.Remove(widthNumberString.Length - UnitPointsAbbreviation.Length, UnitPointsAbbreviation.Length);
                }
                if (int.TryParse(widthNumberString, out isWidthInt))
                {
                    return isWidthInt;
                }
            }

            return null;
        }

        /// <summary>
        /// True for exactly "Auto" or "auto", or for any string ParseDimension accepts; false for
        /// null, empty or other text.
        /// </summary>
        internal static bool IsAutoDimension(string width)
        {
            if (string.Equals(width, "Auto") || string.Equals(width, "auto"))
            {
                return true;
            }

            return ParseDimension(width) != null;
        }

        /// <summary>
        /// "Auto" gives false because it lacks the suffix. Null gives false without reaching
        /// TrimEnd, because IsAutoDimension fails first.
        /// </summary>
        internal static bool IsPointUnit(string width)
        {
            return IsAutoDimension(width) && width.TrimEnd().EndsWith(UnitPointsAbbreviation);
        }

        /// <summary>
        /// Rounds points up to whole columns of 8.4 points. Example: 100 gives 11.9, which becomes
        /// 12; 84 gives exactly 10; 0 gives 0.
        /// </summary>
        internal static int ToColumnCount(int p)
        {
            var numberOfColumns = (int)(p / 8.4);
            if (p % 8.4 > 0)
            {
                numberOfColumns++;
            }

            return numberOfColumns;
        }

        /// <summary>
        /// Integer division rounded up. Example: 100 and 15 give 7. A maxB of 0 throws
        /// DivideByZeroException.
        /// </summary>
        internal static int ToRowCount(int p, int maxB)
        {
            var rowsNum = p / maxB;
            if (p % maxB > 0)
            {
                rowsNum++;
            }

            return rowsNum;
        }

        /// <summary>
        /// Rounds up only when the remainder exceeds 54% of bpcdi. With bpcdi 10, 15 gives 1
        /// (remainder 5 is not above 5.4) and 16 gives 2.
        /// </summary>
        internal static int ToColumnCountRounded(int p, int bpcdi)
        {
            var columnsNum = p / bpcdi;
            if (p % bpcdi > bpcdi * 0.54)
            {
                columnsNum++;
            }

            return columnsNum;
        }

        /// <summary>
        /// Adds a thin line on each side flagged in borderType and leaves other sides as they were.
        /// The style is read, changed and written back through SetStyle.
        /// </summary>
        private static void PutBorders(Cell cell, BorderType borderType)
        {
            var style = cell.GetStyle();

            if (borderType.HasFlag(BorderType.TopBorder))
            {
                style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
            }

            if (borderType.HasFlag(BorderType.BottomBorder))
            {
                style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
            }

            if (borderType.HasFlag(BorderType.LeftBorder))
            {
                style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
            }

            if (borderType.HasFlag(BorderType.RightBorder))
            {
                style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
            }

            cell.SetStyle(style);
        }

        /// <summary>
        /// Null leaves the cell untouched. Text that ReportHelpers.TryParseDouble accepts is stored
        /// as a number, and everything else is stored as text.
        /// </summary>
        private static void FillCell(Cell cell, string rawValue)
        {
            if (rawValue != null)
            {
                var cellValue = ReportHelpers.TryParseDouble(rawValue);
                if (cellValue.HasValueKind)
                {
                    cell.PutValue(cellValue.Value);
                }
                else
                {
                    ReportWorkbookHelpers.SetTextValue(cell, rawValue);
                }
            }
        }

        /// <param name="isHeader"></param>
        /// <param name="orientation">
        /// MS Word chart series column or row orientation
        /// </param>
        /// <param name="isNotFirstPoint">
        /// true - point's center of published chart is on point
        /// false - point's center of published chart is exactly between points
        /// </param>
        private static void FormatDataCell(Cell cell, bool isHeader, ReportChartSeriesOrientation orientation, bool isNotFirstPoint)
        {
            // Headers are bold, unwrapped and boxed on all four sides when visible. Visible data
            // cells get left and right borders in row orientation, or top and bottom borders in
            // column orientation. Cells with isNotFirstPoint false get no borders and take
            // ReportConstants.DefaultColor.
            var style = cell.GetStyle();
            if (isHeader)
            {
                style.IsTextWrapped = false;
                style.Font.IsBold = true;

                if (isNotFirstPoint)
                {
                    style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
                    style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                    style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                    style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
                }
            }

            if (isNotFirstPoint)
            {
                if (orientation == ReportChartSeriesOrientation.Rows)
                {
                    style.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
                    style.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
                }
                else
                {
                    style.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
                    style.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                }
            }
            else
            {
                style.Font.Color = ReportConstants.DefaultColor;
            }

            cell.SetStyle(style);
        }

        /// <summary>
        /// Only for the Excel97To2003 save format: widens a log axis to whole powers of ten, for
        /// example Min 3 to 1 and Max 250 to 1000. The change is written into the ReportChartAxis,
        /// so SetMinMax later reads the rounded values. A Min of 0 becomes 0 and a negative Min
        /// becomes NaN, and NumberIsValid rejects both.
        /// </summary>
        private static void AdjustLogAxisBounds(ReportChartAxis reportChartAxis, SheetLayoutState context)
        {
            if (context.FileSaveFormat != NormeRex.ReportXmlConversion.FileSaveFormat.Excel97To2003)
            {
                return;
            }

            if (reportChartAxis.Type == ReportChartAxisType.Logarithmic)
            {
                reportChartAxis.Min = Math.Pow(10, Math.Floor(Math.Log10(reportChartAxis.Min)));
            }

            if (reportChartAxis.Type == ReportChartAxisType.Logarithmic)
            {
                reportChartAxis.Max = Math.Pow(10, Math.Ceiling(Math.Log10(reportChartAxis.Max)));
            }
        }
    }
}
