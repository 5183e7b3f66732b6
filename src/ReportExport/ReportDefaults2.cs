/*
 * Fills in default values on report objects in place, wherever a value's matching Specified flag
 * is false or a colour string is null or empty, and leaves given values alone. ApplyReportDefaults
 * sets page-level values for the whole report. ApplyElementDefaults picks what to apply from the
 * element's runtime type: spacing for any element with an id, then either group-table defaults or
 * chart defaults. For a chart it then applies per-series appearance defaults chosen by series
 * type. Chart defaults also make sure an x and a y axis exist, inserting any missing one at the
 * front of the axis array.
 */
using NormeRex.Data.Xml;
using System;
using System.Linq;

namespace ReportExport
{
    /// <summary>
    /// Holds no state of its own, so the only shared data is the object graph passed in, which is
    /// changed directly.
    /// </summary>
    static class ReportDefaults2
    {
        internal static void ApplyReportDefaults(global::NormeRex.Data.Xml.Report report)
        {
            // Only the value is set here, so AllColumnsInOnePagePerSheetSpecified stays false,
            // whereas page size and orientation below set their Specified flag as well as the
            // value.
            if (!report.AllColumnsInOnePagePerSheetSpecified) {  //if all columns in one page is not specified
                report.AllColumnsInOnePagePerSheet = true;  //then, force all columns in one page to true
            }
            if (!report.PageSizeSpecified) {  // if page size is not specified
                report.PageSizeSpecified = true;  //then, force page size to be specified
                report.PageSize = ReportPageSize.A4;  // and force page size to A4
            }
            if (!report.PageOrientationSpecified) {  //if page orientation is not specified
                report.PageOrientationSpecified = true;   //then, force page orientation to be specified
                report.PageOrientation = ReportPageOrientation.Landscape;  // and force page orientation to be landscape
            }
        }
        /// <summary>
        /// An element can be both a BaseReportElementWithId and a GroupTable or chart and then gets
        /// both sets of defaults; the group-table and chart branches exclude each other, and other
        /// element types get spacing defaults at most.
        /// </summary>
        internal static void ApplyElementDefaults(global::NormeRex.Data.Xml.BaseReportElement element)
        {
            global::NormeRex.Data.Xml.BaseReportElementWithId elementWithId;
            elementWithId = element as global::NormeRex.Data.Xml.BaseReportElementWithId;
            if ((elementWithId != null)) {
                ApplySpacingDefaults(elementWithId);
            }
            global::NormeRex.Data.Xml.GroupTable groupTable;
            groupTable = element as global::NormeRex.Data.Xml.GroupTable;
            if ((groupTable != null)) {
                ApplyGroupTableDefaults(groupTable);
            } else {
                global::NormeRex.Data.Xml.ReportChart chart;
                chart = element as global::NormeRex.Data.Xml.ReportChart;
                if ((chart != null)) {
                    ApplyChartDefaults(chart);
                    // chart.Data must not be null here or in ApplyChartDefaults. Series appearance
                    // defaults run after ApplyChartDefaults, so each series has its Float default
                    // before its type-specific values are filled.
                    global::NormeRex.Data.Xml.ReportChartSeries[] seriesList;
                    seriesList = chart.Data;
                    int index = 0;
                    while ((index < seriesList.Length)) {
                        ApplySeriesDefaults(seriesList[index]);
                        index = (index + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Each spacing is filled independently (before 0, after 2, float 1), and the Specified
        /// flags stay false.
        /// </summary>
        private static void ApplySpacingDefaults(global::NormeRex.Data.Xml.BaseReportElementWithId element)
        {
            if ((element.RowSpacingBeforeSpecified == false)) {
                element.RowSpacingBefore = 0;
            }
            if ((element.RowSpacingAfterSpecified == false)) {
                element.RowSpacingAfter = 2;
            }
            if ((element.FloatSpacingSpecified == false)) {
                element.FloatSpacing = 1;
            }
        }
        private static void ApplyGroupTableDefaults(global::NormeRex.Data.Xml.GroupTable table)
        {
            if ((table.DisplayTableBorderSpecified == false)) {
                table.DisplayTableBorder = true;
            }
            if ((table.DisplayTableBorderWordSpecified == false)) {
                table.DisplayTableBorderWord = true;
            }
            // A null or empty border colour becomes "Black"; any other string, even one that names
            // no colour, is kept.
            if (string.IsNullOrEmpty(table.TableBorderColour)) {
                table.TableBorderColour = "Black";
            }
            // Without a header the border defaults above still apply, but no header-cell defaults
            // are filled.
            if ((table.Header == null)) {
                return;
            }
            if ((table.Header.DisplayHeaderRowSpecified == false)) {
                table.Header.DisplayHeaderRow = true;
            }
            // A missing column list is built with one blank header cell per column of the first
            // body row, for example three cells when Row[0] has three Col entries. This needs Row
            // to hold at least one row; the new cells then get their defaults in the loop below.
            if ((table.Header.Col == null)) {
                table.Header.Col = new global::NormeRex.Data.Xml.TableHeaderCell[table.Row[0].Col.Length];
                int columnIndex = 0;
                while ((columnIndex < table.Row[0].Col.Length)) {
                    table.Header.Col[columnIndex] = new global::NormeRex.Data.Xml.TableHeaderCell();
                    columnIndex = (columnIndex + 1);
                }
            }
            global::NormeRex.Data.Xml.TableHeaderCell[] headerCells;
            headerCells = table.Header.Col;
            int cellIndex = 0;
            while ((cellIndex < headerCells.Length)) {
                global::NormeRex.Data.Xml.TableHeaderCell headerCell;
                headerCell = headerCells[cellIndex];
                // Because an unspecified merge becomes 1, only an explicit value above 1 can reach
                // the Horizontal check.
                if ((headerCell.MergeColumnsSpecified == false)) {
                    headerCell.MergeColumns = 1;
                }
                if ((headerCell.MergeColumns > 1)) {
                    if ((table.RepOrientation == global::NormeRex.Data.Xml.RepOrientation.Horizontal)) {
                        // The exception leaves earlier header cells already updated, since cells
                        // are processed in order.
                        throw new System.NotSupportedException("MergeColumns cannot be used with RepOrientation Horizontal.");
                    }
                }
                if ((headerCell.AlignmentHeaderSpecified == false)) {
                    headerCell.AlignmentHeader = global::NormeRex.Data.Xml.Alignment.Centre;
                }
                if ((headerCell.AlignmentBodySpecified == false)) {
                    headerCell.AlignmentBody = global::NormeRex.Data.Xml.Alignment.Centre;
                }
                // When the Excel-specific width or auto-fit is given, it overwrites the general
                // ColumnWidth or AutoFit and marks it specified, whether or not a general value
                // was set.
                if ((headerCell.ColumnWidthExcelSpecified == true)) {
                    headerCell.ColumnWidthSpecified = true;
                    headerCell.ColumnWidth = headerCell.ColumnWidthExcel;
                }
                if ((headerCell.AutoFitExcelSpecified == true)) {
                    headerCell.AutoFitSpecified = true;
                    headerCell.AutoFit = headerCell.AutoFitExcel;
                }
                if ((headerCell.ConditionalFormattingSpecified == false)) {
                    headerCell.ConditionalFormatting = global::NormeRex.Data.Xml.ConditionalFormatting.None;
                }
                if ((headerCell.ConditionalFormattingDataBarFillSpecified == false)) {
                    headerCell.ConditionalFormattingDataBarFill = global::NormeRex.Data.Xml.ConditionalFormattingDataBarFill.Solid;
                }
                if ((headerCell.ConditionalFormattingDataBarBorderSpecified == false)) {
                    headerCell.ConditionalFormattingDataBarBorder = global::NormeRex.Data.Xml.ConditionalFormattingDataBarBorder.None;
                }
                cellIndex = (cellIndex + 1);
            }
        }
        private static void ApplyChartDefaults(global::NormeRex.Data.Xml.ReportChart chart)
        {
            // Width and height are kept only when ReportChartBuilder.IsAutoDimension accepts them;
            // any other value, including one already given, is replaced with "10" or "18".
            if ((ReportChartBuilder.IsAutoDimension(chart.Width) == false)) {
                chart.Width = "10";
            }
            if ((ReportChartBuilder.IsAutoDimension(chart.Height) == false)) {
                chart.Height = "18";
            }
            if ((chart.ShowLegendsSpecified == false)) {
                chart.ShowLegends = true;
            }
            if ((chart.LegendPositionSpecified == false)) {
                chart.LegendPosition = global::NormeRex.Data.Xml.Position.Top;
            }
            if ((chart.WatermarkTransparencySpecified == false)) {
                chart.WatermarkTransparency = 0.9;
            }
            // Every series that does not specify Float is set to float.
            global::NormeRex.Data.Xml.ReportChartSeries[] seriesList;
            seriesList = chart.Data;
            int index = 0;
            while ((index < seriesList.Length)) {
                global::NormeRex.Data.Xml.ReportChartSeries series;
                series = seriesList[index];
                if ((series.FloatSpecified == false)) {
                    series.Float = true;
                }
                index = (index + 1);
            }
            EnsureAxes(chart);
        }
        /// <summary>
        /// Axes are only added, never removed or reordered. With no axis array the result is [x,
        /// y]. With [y] the missing x is inserted to give [x, y]; with [x] the missing y gives [y,
        /// x]; with an empty array x is inserted first, then y in front of it, giving [y, x].
        /// </summary>
        private static void EnsureAxes(global::NormeRex.Data.Xml.ReportChart chart)
        {
            if ((chart.Axis == null)) {
                chart.Axis = new global::NormeRex.Data.Xml.ReportChartAxis[2];
                AddAxis(chart, global::NormeRex.Data.Xml.ReportChartAxisID.x);
                AddAxis(chart, global::NormeRex.Data.Xml.ReportChartAxisID.y);
            } else {
                // The lookup reads Id on each entry, so the existing array must not contain null
                // entries.
                if ((System.Linq.Enumerable.FirstOrDefault(chart.Axis, (axis => (axis.Id == global::NormeRex.Data.Xml.ReportChartAxisID.x))) == null)) {
                    InsertAxis(chart, global::NormeRex.Data.Xml.ReportChartAxisID.x);
                }
                if ((System.Linq.Enumerable.FirstOrDefault(chart.Axis, (axis => (axis.Id == global::NormeRex.Data.Xml.ReportChartAxisID.y))) == null)) {
                    InsertAxis(chart, global::NormeRex.Data.Xml.ReportChartAxisID.y);
                }
            }
        }
        /// <summary>
        /// Writes the new axis into the first null slot. If there is none, index equals Length and
        /// the assignment throws, so both callers pass an array that still has a free slot: a fresh
        /// two-slot array, or the enlarged array from InsertAxis.
        /// </summary>
        private static void AddAxis(global::NormeRex.Data.Xml.ReportChart chart, global::NormeRex.Data.Xml.ReportChartAxisID axisId)
        {
            int index = 0;
            while ((index < chart.Axis.Length)) {
                if ((chart.Axis[index] == null)) {
                    break;
                }
                index = (index + 1);
            }
            // Min and Max are left unspecified, and the title is the enum member name, "x" or "y".
            chart.Axis[index] = new global::NormeRex.Data.Xml.ReportChartAxis {
                        Id = axisId,
                        MinSpecified = false,
                        MaxSpecified = false,
                        Title = axisId.ToString(),
                        Type = global::NormeRex.Data.Xml.ReportChartAxisType.Linear,
                    };
        }
        /// <summary>
        /// The enlarged array starts all null, so AddAxis puts the new axis in slot 0 and the
        /// previous axes then move up one place, keeping their order.
        /// </summary>
        private static void InsertAxis(global::NormeRex.Data.Xml.ReportChart chart, global::NormeRex.Data.Xml.ReportChartAxisID axisId)
        {
            global::NormeRex.Data.Xml.ReportChartAxis[] previousAxes;
            previousAxes = chart.Axis;
            chart.Axis = new global::NormeRex.Data.Xml.ReportChartAxis[(previousAxes.Length + 1)];
            AddAxis(chart, axisId);
            int index = 0;
            while ((index < previousAxes.Length)) {
                chart.Axis[(index + 1)] = previousAxes[index];
                index = (index + 1);
            }
        }
        private static void ApplySeriesDefaults(global::NormeRex.Data.Xml.ReportChartSeries series)
        {
            if ((series.Appearance == null)) {
                // Creating an empty appearance first lets the type-specific methods below read and
                // write its members without null checks.
                series.Appearance = new global::NormeRex.Data.Xml.ReportChartSeriesAppearance();
            }
            switch (series.Type) {
                case global::NormeRex.Data.Xml.ReportChartSeriesType.XY:
                    ApplyXYSeriesDefaults(series);
                    break;
                case global::NormeRex.Data.Xml.ReportChartSeriesType.YOnly:
                    ApplyYOnlySeriesDefaults(series);
                    break;
                case global::NormeRex.Data.Xml.ReportChartSeriesType.Nominal:
                    ApplyNominalSeriesDefaults(series);
                    break;
                // Series of any other type get only the empty appearance object and no further
                // defaults.
                default:
                    break;
            }
        }
        private static void ApplyXYSeriesDefaults(global::NormeRex.Data.Xml.ReportChartSeries series)
        {
            if ((series.Appearance.MarkerSpecified == false)) {
                series.Appearance.MarkerSpecified = true;
                series.Appearance.Marker = global::NormeRex.Data.Xml.ReportChartSeriesAppearanceMarker.Circle;
            }
            if ((series.Appearance.MarkerSizeSpecified == false)) {
                series.Appearance.MarkerSizeSpecified = true;
                series.Appearance.MarkerSize = 5;
            }
            if (string.IsNullOrEmpty(series.Appearance.MarkerColour)) {
                series.Appearance.MarkerColour = "Red";
            }
            if ((series.Appearance.LineShowSpecified == false)) {
                series.Appearance.LineShowSpecified = true;
                series.Appearance.LineShow = true;
            }
            if (string.IsNullOrEmpty(series.Appearance.LineColour)) {
                series.Appearance.LineColour = "Black";
            }
            if ((series.Appearance.LineWidthSpecified == false)) {
                series.Appearance.LineWidthSpecified = true;
                series.Appearance.LineWidth = 2.25;
            }
            if ((series.Appearance.LineDashTypeSpecified == false)) {
                series.Appearance.LineDashTypeSpecified = true;
                series.Appearance.LineDashType = global::NormeRex.Data.Xml.ReportChartSeriesAppearanceLineDashType.Solid;
            }
        }
        /// <summary>
        /// Y-only series get the same marker defaults as XY series, but the line is hidden by
        /// default and no line colour, width or dash is filled.
        /// </summary>
        private static void ApplyYOnlySeriesDefaults(global::NormeRex.Data.Xml.ReportChartSeries series)
        {
            if ((series.Appearance.MarkerSpecified == false)) {
                series.Appearance.MarkerSpecified = true;
                series.Appearance.Marker = global::NormeRex.Data.Xml.ReportChartSeriesAppearanceMarker.Circle;
            }
            if ((series.Appearance.MarkerSizeSpecified == false)) {
                series.Appearance.MarkerSizeSpecified = true;
                series.Appearance.MarkerSize = 5;
            }
            if (string.IsNullOrEmpty(series.Appearance.MarkerColour)) {
                series.Appearance.MarkerColour = "Red";
            }
            if ((series.Appearance.LineShowSpecified == false)) {
                series.Appearance.LineShowSpecified = true;
                series.Appearance.LineShow = false;
            }
        }
        /// <summary>
        /// Nominal series get the XY line defaults but no marker settings.
        /// </summary>
        private static void ApplyNominalSeriesDefaults(global::NormeRex.Data.Xml.ReportChartSeries series)
        {
            if ((series.Appearance.LineShowSpecified == false)) {
                series.Appearance.LineShowSpecified = true;
                series.Appearance.LineShow = true;
            }
            if (string.IsNullOrEmpty(series.Appearance.LineColour)) {
                series.Appearance.LineColour = "Black";
            }
            if ((series.Appearance.LineWidthSpecified == false)) {
                series.Appearance.LineWidthSpecified = true;
                series.Appearance.LineWidth = 2.25;
            }
            if ((series.Appearance.LineDashTypeSpecified == false)) {
                series.Appearance.LineDashTypeSpecified = true;
                series.Appearance.LineDashType = global::NormeRex.Data.Xml.ReportChartSeriesAppearanceLineDashType.Solid;
            }
            if ((series.HiddenSpecified == false)) {
                // The Hidden value is set without setting HiddenSpecified, unlike the appearance
                // values above, which set both.
                series.Hidden = true;
            }
        }
    }
}
