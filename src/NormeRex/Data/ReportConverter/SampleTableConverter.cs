/*
 * Turns one SampleTableData into a list of report elements: an optional title, a GroupTable built
 * from its headers and rows, and italic text notes after it. Convert runs the steps in a fixed
 * order: build the table, apply alignment and orientation, filter rows on one column, sort, cap
 * the row count, then drop the filter column. Filtering can turn a filter column name into an
 * index stored back on the input data, and the hiding step and the "no samples" note read that
 * index later. When no row passes the filters, the table is left out and a note naming the failed
 * conditions is returned in its place. The cell helpers turn each rep of a cell into a
 * TableCellRep, choosing the layout by the cell's data type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Reporting;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public partial class SampleTableConverter : TableConverterBase<SampleTableData>
    {
        public SampleTableConverter(IUnityContainer container) : base(container)
        {
        }

        /// <summary>
        /// Returns an empty list for data with no rows, so even the title is omitted; otherwise the
        /// title (if any) comes first, then the table, then the notes.
        /// </summary>
        public override IEnumerable<BaseReportElement> Convert(SampleTableData data)
        {
            var reportElements = new List<BaseReportElement>();

            if (!data.Rows.Any()) {
                return reportElements;
            }

            var title = SpecifyTitle(data.Title, data.Id + "Title", data.SheetName);
            if (title != null)
            {
                reportElements.Add(title);
            }

            // Table
            var table = CreateReportTable(data);
            ConfigureReportTable(data, table);
            InitialiseReportTable(table, data);
            // Filtering must run before HideFilterColumn, because the filter index points into the
            // full column layout and would be shifted once that column is removed.
            FilterRowsByColumn(data, table, ref reportElements, out var success);

            // On failure the list holds the title (if any) plus the explanatory note, and the
            // table itself is not added.
            if(!success)
            {
                return reportElements; // since filter removed all rows
            }
            SortRowsByColumn(data, table);

            // Limiting after sorting keeps the first N rows of the sorted order rather than of the
            // input order.
            LimitRows(table, data.LimitRows);

            HideFilterColumn(data, table);
            reportElements.Add(table);

            CreateNotes(data, table, reportElements);

            return reportElements;
        }

        /// <summary>
        /// Each nullable thumb-plot setting becomes a value plus a Specified flag that is true only
        /// when the input had a value, so unset numbers fall back to 0 and are not marked as given;
        /// the auto-scale settings instead get a fixed default and are marked as specified.
        /// </summary>
        private GroupTable CreateReportTable(SampleTableData selectedSampleTableData)
        {
            var newReportGroupTable = new GroupTable
            {
                Id = selectedSampleTableData.Id,
                AutoFitColumns = true,
                SheetName = selectedSampleTableData.SheetName,
                ThumbPlotWidth = selectedSampleTableData.ThumbPlotWidth ?? 0,
                ThumbPlotWidthSpecified = selectedSampleTableData.ThumbPlotWidth != null,
                ThumbPlotHeight = selectedSampleTableData.ThumbPlotHeight ?? 0,
                ThumbPlotHeightSpecified = selectedSampleTableData.ThumbPlotHeight != null,
                ThumbAutoScaleMaxX = selectedSampleTableData.ThumbAutoScaleMaxX ?? ThumbAutoScale.MinRep,
                ThumbAutoScaleMaxXSpecified = true,
                ThumbAutoScaleMaxY = selectedSampleTableData.ThumbAutoScaleMaxY ?? ThumbAutoScale.MaxRep,
                ThumbAutoScaleMaxYSpecified = true,
                ThumbAutoScaleMaxZ = selectedSampleTableData.ThumbAutoScaleMaxZ ?? ThumbAutoScale.MaxRep,
                ThumbAutoScaleMinX = selectedSampleTableData.ThumbAutoScaleMinX ?? ThumbAutoScale.MinRep,
                ThumbAutoScaleMinXSpecified = true,
                ThumbAutoScaleMinY = selectedSampleTableData.ThumbAutoScaleMinY ?? ThumbAutoScale.MaxRep,
                ThumbAutoScaleMinYSpecified = true,
                ThumbAutoScaleMinZ = selectedSampleTableData.ThumbAutoScaleMinZ ?? ThumbAutoScale.MaxRep,
                ThumbScaleMinX = selectedSampleTableData.ThumbScaleMinX ?? 0,
                ThumbScaleMinXSpecified = selectedSampleTableData.ThumbScaleMinX != null,
                ThumbScaleMinY = selectedSampleTableData.ThumbScaleMinY ?? 0,
                ThumbScaleMinYSpecified = selectedSampleTableData.ThumbScaleMinY != null,
                ThumbScaleMinZ = selectedSampleTableData.ThumbScaleMinZ ?? 0,
                ThumbScaleMinZSpecified = selectedSampleTableData.ThumbScaleMinZ != null,
                ThumbScaleMaxX = selectedSampleTableData.ThumbScaleMaxX ?? 0,
                ThumbScaleMaxXSpecified = selectedSampleTableData.ThumbScaleMaxX != null,
                ThumbScaleMaxY = selectedSampleTableData.ThumbScaleMaxY ?? 0,
                ThumbScaleMaxYSpecified = selectedSampleTableData.ThumbScaleMaxY != null,
                ThumbScaleMaxZ = selectedSampleTableData.ThumbScaleMaxZ ?? 0,
                ThumbScaleMaxZSpecified = selectedSampleTableData.ThumbScaleMaxZ != null,
                GroupSeparatorStyle = LineStyle.Dotted,
                GroupSeparatorStyleSpecified = true,
                AutoFit = AutoFitBehavior.AutoFitToContents,
                AutoFitSpecified = true,
                Header = new TableHeader
                {
                    Col = GetHeaders(selectedSampleTableData)
                },
                Row = selectedSampleTableData.Rows.Select(c => new TableRow
                {
                    Col = CreateColumns(c, selectedSampleTableData),
                    BackColour = c.BackgroundColor
                }).ToArray()
            };
            return newReportGroupTable;
        }

        /// <summary>
        /// Notes are added only after the table, and the table's spacing after its last row is set
        /// to 0 so the notes follow it with no gap; every note reuses the table's Id and sheet
        /// name.
        /// </summary>
        private void CreateNotes(SampleTableData sampleTableData, GroupTable selectedReportTable,
            List<BaseReportElement> reportElements)
        {
            // Notes
            if (!sampleTableData.HasNotes)
            {
                return;
            }
            selectedReportTable.RowSpacingAfterSpecified = true;
            selectedReportTable.RowSpacingAfter = 0;
            reportElements.AddRange(sampleTableData.Notes.Select(note => CreateReportTextNote(note, selectedReportTable.Id, selectedReportTable.SheetName)));
        }

        /// <summary>
        /// The early return checks the stored index before FilterRows gets a chance to resolve a
        /// column name, so filtering happens only when an index is already set and at least one
        /// filter is given; otherwise success stays true and the table is unchanged.
        /// </summary>
        private void FilterRowsByColumn(SampleTableData sampleTableData, GroupTable selectedReportTable,
            ref List<BaseReportElement> reportElements, out bool success)
        {

            success = true;
            var hasColumnResult = sampleTableData.FilterRowsByColumnIndex != null;
            var hasFilterSpec = sampleTableData.IsAtLeastOneFilterRowSpecified;
            if (!hasColumnResult || !hasFilterSpec)
            {
                return;
            }
            if (sampleTableData.IsFilterRowsNumericExpressionSpecified)
            {
                // Checked up front so a missing evaluator fails the whole conversion with an
                // exception, rather than each cell being quietly rejected inside the numeric
                // filter.
                if (sampleTableData.SimpleEvaluator == null) throw new ArgumentException("Simple Evaluator is null");
            }

            // set up list of all examples so we can report that all rows were filtered out.
            success = FilterRows(sampleTableData, selectedReportTable, out var appliedFilters);
            if (!success)
            {
                // Falls back to the 1-based position of the column: an index of 2 with no name
                // gives "column 3".
                var columnName = sampleTableData.SelectedFilterColumnName
                                 ?? $"{sampleTableData.FilterRowsByColumnIndex.Value + 1}";
                // The filter descriptions are joined with commas, and "condition" becomes
                // "conditions" when more than one filter was applied.
                reportElements.Add(CreateReportTextNote($"(No samples satisfy the {string.Join(", ", appliedFilters)} condition{(appliedFilters.Count > 1 ? "s" : string.Empty)} on column {columnName}.)",
                    selectedReportTable.Id + "_Note", selectedReportTable.SheetName));
            }
        }

        private void HideFilterColumn(SampleTableData sampleTableData, GroupTable updatedTable)
        {
            // ElementAtOrDefault returns null for an index past the header list, so an
            // out-of-range filter index leaves the table untouched instead of throwing.
            if (!sampleTableData.FilterColumnHide
                || !sampleTableData.FilterRowsByColumnIndex.HasValue
                || updatedTable.Header.Col.ElementAtOrDefault(sampleTableData.FilterRowsByColumnIndex.Value) == null)
            {
                return;
            }

            var columnIndex = sampleTableData.FilterRowsByColumnIndex.Value;
            var rows = updatedTable.Row.ToList();
            // The same index is removed from every row and then from the header, so row cells and
            // header cells stay aligned.
            foreach (var row in rows)
            {
                var columns = row.Col.ToList();
                columns.RemoveAt(columnIndex);
                row.Col = columns.ToArray();
            }

            updatedTable.Row = rows.ToArray();
            var headerColumns = updatedTable.Header.Col.ToList();
            headerColumns.RemoveAt(columnIndex);
            updatedTable.Header.Col = headerColumns.ToArray();
        }

        /// <summary>
        /// Alignment and float are copied only when set, so unset values keep the table defaults
        /// and stay unmarked.
        /// </summary>
        private void ConfigureReportTable(SampleTableData sampleTableData, GroupTable updatedTable)
        {
            if (sampleTableData.ElementAlignment.HasValue)
            {
                updatedTable.ElementAlignment = sampleTableData.ElementAlignment.Value;
                updatedTable.ElementAlignmentSpecified = true;
            }

            if (sampleTableData.Float.HasValue)
            {
                updatedTable.Float = sampleTableData.Float.Value;
                updatedTable.FloatSpecified = true;
            }

            // Any value other than Vertical gives horizontal orientation.
            updatedTable.RepOrientation =
                sampleTableData.RepOrientation == RepOrientation.Vertical
                    ? RepOrientation.Vertical
                    : RepOrientation.Horizontal;
            updatedTable.RepOrientationSpecified = true;
        }

        /// <summary>
        /// Resolving the name overwrites FilterRowsByColumnIndex on the input data, which later
        /// affects HideFilterColumn and the failure note; the name must match a header exactly or
        /// GetHeaderColumnIndex throws.
        /// </summary>
        private bool FilterRows(SampleTableData sampleTableData, GroupTable updatedTable, out List<string> appliedFilters)
        {
            if (sampleTableData.SelectedFilterColumnName != null)
            {
                sampleTableData.FilterRowsByColumnIndex =
                    GetHeaderColumnIndex(updatedTable, sampleTableData.SelectedFilterColumnName);
            }

            // Predicates and their descriptions are added in parallel, so appliedFilters lists
            // exactly the filters that were built.
            var filters = new List<Func<string, bool>>();
            appliedFilters = new List<string>();
            if (sampleTableData.IsFilterRowsSpecified)
            {
                appliedFilters.Add("filter by text \"" + sampleTableData.FilterRows + "\"");
                // Plain string equality, so the match is exact and case-sensitive.
                filters.Add(c => c != null && c.Equals(sampleTableData.FilterRows));
            }

            if (sampleTableData.IsFilterRowsRegularExpressionSpecified)
            {
                appliedFilters.Add("filter by regular expression \"" + sampleTableData.FilterRowsRegularExpression +
                                   "\"");
                // Regex.IsMatch is not anchored, so the pattern may match anywhere inside the cell
                // text.
                filters.Add(c => c != null && Regex.IsMatch(c, sampleTableData.FilterRowsRegularExpression));
            }

            if (sampleTableData.IsFilterRowsNumericExpressionSpecified)
            {
                appliedFilters.Add("filter by numeric expression \"" + sampleTableData.FilterRowsNumericExpression +
                                   "\"");
                filters.Add(c =>
                {
                    // Cells that do not parse as a double under the current culture are rejected
                    // before the evaluator is called.
                    if (!double.TryParse(c, out var candidate)) return false;
                    // The parsed cell value is bound to the variable "x", so a cell "7" evaluates
                    // the expression with x = 7.
                    sampleTableData.SimpleEvaluator.SetVariableValue("x", candidate);
                    try
                    {
                        var evaluatedValue =
                            sampleTableData.SimpleEvaluator.EvaluateAsDouble(
                                sampleTableData.FilterRowsNumericExpression);
                        // Any result other than exactly 0.0 keeps the row, so the expression acts
                        // as a true/false test.
                        return !evaluatedValue.Equals(0.0);
                    }
                    catch (Exception)
                    {
                        // An evaluation error rejects that one cell instead of aborting the
                        // conversion.
                        return false;
                    }
                });
            }

            // Each row is tested through RowSatisfiesAnyFilterCondition with the whole filter
            // list.
            var filteredRows = updatedTable.Row.Where(c => RowSatisfiesAnyFilterCondition(sampleTableData, c, filters)).ToList();
            // With no matching rows the table's rows are left as they were and false is returned,
            // which makes Convert drop the table.
            if (filteredRows.Count == 0) return false;
            updatedTable.Row = filteredRows.ToArray();
            return true;
        }
        /// <summary>
        /// Rows are ordered with CompareColumnData on OrderByColumnIndex; descending order is
        /// produced by reversing the ascending result.
        /// </summary>
        private void SortRows(SampleTableData sampleTableData, GroupTable updatedTable, bool descending)
        {
            // Sort the results here
            var rows = updatedTable.Row.ToList();
            rows.Sort((m, n) =>
            {
                return CompareColumnData(m, n, (int)sampleTableData.OrderByColumnIndex);
            });
            if (descending)
            {
                rows.Reverse();
            }

            updatedTable.Row = rows.ToArray();
        }

        private void LimitRows(GroupTable updatedTable, int rowLimit)
        {
            // A limit of zero or less means no limit; with a limit of 10, 25 rows shrink to the
            // first 10, while 4 rows stay 4 because Take stops at the end.
            if (rowLimit > 0)
            {
                updatedTable.Row = updatedTable.Row.Take(rowLimit).ToArray();
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no header value equals the name; with
        /// duplicate names, IndexOf returns the position of the first match.
        /// </summary>
        public int GetHeaderColumnIndex(GroupTable updatedTable, string selectedColumnName)
        {
            return Array.IndexOf(updatedTable.Header.Col,
                updatedTable.Header.Col.First(c => c.Value.Equals(selectedColumnName)));
        }

        private TableCellRep[] WriteTableCell(Cell cell)
        {
            var tableCells =
                new List<TableCellRep>();
            // Every rep of the cell uses the same cell.Type, and an unhandled type throws; a cell
            // with no reps yields an empty array.
            foreach (var rep in cell.Reps)
            {
                switch (cell.Type)
                {
                    case RepDataType.ThumbPlot:
                        tableCells.Add(CreateThumbPlotRep(rep));
                        break;
                    case RepDataType.ListY:
                        tableCells.Add(CreateReportTableRowColRepWellYList(rep));
                        break;
                    case RepDataType.ListXY:
                        tableCells.Add(CreateReportTableRowColRepWellAList(rep));
                        break;
                    case RepDataType.ListIndexY:
                        tableCells.Add(CreateReportTableRowColRepWellIndexYList(rep));
                        break;
                    case RepDataType.Heatmap:
                        tableCells.Add(CreateHeatmapRep(rep));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return tableCells.ToArray();
        }

        /// <summary>
        /// The invariant culture's list separator is a comma, so Y values "3.2" and "4.1" become
        /// the chunks "1,3.2" and "2,4.1", numbered from 1.
        /// </summary>
        private TableCellRep CreateReportTableRowColRepWellIndexYList(Rep rep)
        {
            var listSeparator = CultureInfo.InvariantCulture.TextInfo.ListSeparator;
            // Flags are marked as specified only when true, so a false flag is simply not given.
            return new TableCellRep
            {
                XYData = new XYData
                {
                    Flagged = rep.IsStrikeout,
                    FlaggedSpecified = rep.IsStrikeout,
                    Chunk =
                        rep.Points.Select((c, index) => new XYDataChunk
                        {
                            Text = new[]
                                {string.Format("{0}{1}{2}", index + 1, listSeparator, c.Y)},
                            IsFlagged = c.IsPointFlagged,
                            IsFlaggedSpecified = c.IsPointFlagged
                        }).ToArray()
                }
            };
        }

        /// <summary>
        /// Each point becomes one "X,Y" chunk, for example X "1" and Y "2" give "1,2".
        /// </summary>
        private TableCellRep CreateReportTableRowColRepWellAList(Rep rep)
        {
            var listSeparator = CultureInfo.InvariantCulture.TextInfo.ListSeparator;
            var repText = new TableCellRep
            {
                XYData = new XYData
                {
                    Flagged = rep.IsStrikeout,
                    FlaggedSpecified = rep.IsStrikeout,
                    Chunk =
                        rep.Points.Select(c => new XYDataChunk
                        {
                            Text = new[]
                                {$"{c.X}{listSeparator}{c.Y}"},
                            IsFlagged = c.IsPointFlagged,
                            IsFlaggedSpecified = c.IsPointFlagged
                        }).ToArray()
                }
            };
            return repText;
        }

        /// <summary>
        /// Points without a value are shown as "-", and the matrix column count is marked as
        /// specified only when PositionWidth is given.
        /// </summary>
        private TableCellRep CreateReportTableRowColRepWellYList(Rep rep)
        {
            var repText = new TableCellRep();
            repText.XYData = new XYData
            {
                Flagged = rep.IsStrikeout,
                FlaggedSpecified = rep.IsStrikeout,
                Chunk =
                    rep.Points.Select(c => new XYDataChunk
                    {
                        Text = new[] {c.HasValue ? c.Y : "-"},
                        IsFlagged = c.IsPointFlagged,
                        IsFlaggedSpecified = c.IsPointFlagged
                    }).ToArray(),
                RepMatrixColumns = rep.PositionWidth ?? 0,
                RepMatrixColumnsSpecified = rep.PositionWidth != null
            };
            repText.RepSeparator = rep.RepSeparator;

            return repText;
        }

        /// <summary>
        /// Each rep goes through ConvertToReportRepText with the cell's stock image and the given
        /// rule name, one output rep per input rep.
        /// </summary>
        private TableCellRep[] WriteTableCells(Cell cell, string ruleName)
        {
            var repTexts = new List<TableCellRep>();
            foreach (var rep in cell.Reps)
            {
                var repText = ConvertToReportRepText(rep, cell.StockImage, ruleName, false);
                repTexts.Add(repText);
            }

            return repTexts.ToArray();
        }

        /// <summary>
        /// Up to three fixed columns (sample, sample number, positions) come before the data
        /// headers; columnOffset counts them so the ConditionalFormattings entries, which index
        /// ColumnHeaders, land on the right output column.
        /// </summary>
        private TableHeaderCell[] GetHeaders(SampleTableData sampleTableData)
        {
            var headers = new List<SampleTableData.Header>();
            var columnOffset = 0;
            if (!string.IsNullOrWhiteSpace(sampleTableData.SampleColumnName))
            {
                headers.Add(new SampleTableData.Header {HeaderName = sampleTableData.SampleColumnName});
                columnOffset++;
            }

            // The sample number column is added whenever the flag is set, even if its name is
            // blank, unlike the two name-driven columns.
            if (sampleTableData.IncludeSampleNumberColumn)
            {
                headers.Add(new SampleTableData.Header
                {
                    HeaderName = sampleTableData.SampleNumberColumnName
                });
                columnOffset++;
            }

            if (!string.IsNullOrWhiteSpace(sampleTableData.PositionsColumnName))
            {
                headers.Add(new SampleTableData.Header {HeaderName = sampleTableData.PositionsColumnName});
                columnOffset++;
            }

            headers.AddRange(sampleTableData.ColumnHeaders);

            var reportTableHeaderCol = headers.Select(columnHeader => new TableHeaderCell
            {
                Value = columnHeader.HeaderName,
                AutoFitExcel = sampleTableData.AutoFitExcel,
                AutoFitExcelSpecified = sampleTableData.AutoFitExcel,
                ColourScales =
                    (ColourScales)columnHeader.ColorScales,
                ColourScalesSpecified =
                    columnHeader.ColorScales != MatrixTransformColourScale.None,
                FormatAsTextSpecified = columnHeader.FormatAsText,
                FormatAsText = columnHeader.FormatAsText
            }).ToArray();
            // With a sample name and a positions name set but no number column, the offset is 2,
            // so ConditionalFormattings[0] formats header 2.
            for (var headerColIndex = 0;
                headerColIndex < sampleTableData.ConditionalFormattings.Count;
                headerColIndex++)
            {
                // Null entries leave that column without conditional formatting.
                if (sampleTableData.ConditionalFormattings[headerColIndex] == null)
                {
                    continue;
                }

                var colConfig = sampleTableData.ConditionalFormattings[headerColIndex];
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormatting =
                    colConfig.ConditionalFormattingSpecified
                        ? colConfig.ConditionalFormatting
                        : ConditionalFormatting.None;
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingSpecified = true;
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarFill =
                    colConfig.ConditionalFormattingDataBarFillSpecified
                        ? colConfig.ConditionalFormattingDataBarFill
                        : ConditionalFormattingDataBarFill.Solid;
                // When the input gives no fill colour, the fixed ARGB hex value is used.
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarFillColour =
                    colConfig.ConditionalFormattingDataBarFillColour ?? "#FFFFA500";
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarFillSpecified = true;
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarBorder = colConfig
                    .ConditionalFormattingDataBarBorderSpecified
                    ? colConfig.ConditionalFormattingDataBarBorder
                    : ConditionalFormattingDataBarBorder.None;
                // The border colour always copies the fill colour that was just set, whatever
                // border style is chosen.
                reportTableHeaderCol[headerColIndex + columnOffset]
                        .ConditionalFormattingDataBarBorderColour =
                    reportTableHeaderCol[headerColIndex + columnOffset]
                        .ConditionalFormattingDataBarFillColour;
                reportTableHeaderCol[headerColIndex + columnOffset]
                    .ConditionalFormattingDataBarBorderSpecified = true;
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarMax =
                    colConfig.ConditionalFormattingDataBarMax;
                reportTableHeaderCol[headerColIndex + columnOffset].ConditionalFormattingDataBarMin =
                    colConfig.ConditionalFormattingDataBarMin;
            }

            // Index 0 is the sample column only when its name is non-blank, which is why the same
            // check guards this formatting.
            if (!string.IsNullOrWhiteSpace(sampleTableData.SampleColumnName))
            {
                // there should always be a well column so this should always be the right formatting
                reportTableHeaderCol[0].FormatAsText = true;
                reportTableHeaderCol[0].FormatAsTextSpecified = true;
                reportTableHeaderCol[0].AutoFit = true;
                reportTableHeaderCol[0].AutoFitSpecified = true;
            }


            return reportTableHeaderCol;
        }

        /// <summary>
        /// A position past the end appends the item, so [a, b] with position 5 gives [a, b, x]; a
        /// position equal to the count also appends through Insert.
        /// </summary>
        private T[] InsertItemIntoArray<T>(IEnumerable<T> list, T newItem, int insertPosition)
        {
            var list1 = list.ToList();
            if (insertPosition > list1.Count)
            {
                list1.Add(newItem);
            }
            else
            {
                list1.Insert(insertPosition, newItem);
            }


            return list1.ToArray();
        }

        private ReportText CreateReportTextNote(string note, string id, string sheetName)
        {
            // Estimates wrapped lines at 92 characters each, per newline-separated line; a blank
            // note counts as 1 line, and an empty line inside a note adds 0.
            var noteCharacterPoints = string.IsNullOrWhiteSpace(note)
                ? 1
                : note.Split('\n').Sum(c => Math.Ceiling(c.Length / 92.0));
            // Row height is lines × 11 + 9: a 100-character line plus a 30-character line gives 2
            // + 1 = 3 lines and a height of 42.
            return new ReportText
            {
                Id = id,
                Italics = true,
                ItalicsSpecified = true,
                Text = new[] {note},

                MergeColumns = 8,
                MergeColumnsSpecified = true,
                RowHeight = noteCharacterPoints * 11 + 9,
                RowHeightSpecified = true,

                WrapText = true,
                WrapTextSpecified = true,
                SheetName = sheetName
            };
        }
    }
}
