/*
 * Writes one grouped table into an Aspose.Cells worksheet, starting at the cursor held in a shared
 * SheetLayoutState, and then post-processes the block it wrote. WriteElement checks its inputs,
 * writes an optional header row, and then writes every data row. Each column is written either as
 * one cell or as a run of rep cells, which stack down rows in vertical orientation or spread
 * across columns in horizontal orientation. Later steps size the columns, move the layout state
 * past the table, add data bars and colour scales, and can turn the block into an Excel list
 * object. CurrentCellRow and CurrentColumn act as a cursor that the cell writers advance, and
 * LastElementEndColumn is the left edge that each row returns to. The renderers and the
 * fitted-width map are rebuilt on each WriteElement call.
 */
using Aspose.Cells;
using Aspose.Cells.Drawing;
using Aspose.Cells.Tables;
using NormeRex;
using NormeRex.Common;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.ExcelManager.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ReportExport
{
    internal partial class TableExporter : ReportElementWriter
    {
        /// <summary>
        /// Created again in each WriteElement for the current table. InsertThumbPlot and
        /// InsertHeatmap use these renderers, so those methods can only run after WriteElement has
        /// set them.
        /// </summary>
        private TableLayout2 thumbPlotRenderer;
        private HeatmapRenderer heatmapRenderer;
        /// <summary>
        /// Fill used when a header cell asks for a data bar but gives no fill colour. ApplyDataBars
        /// also reuses it as the bar border colour when no border colour is given.
        /// </summary>
        private readonly Color defaultDataBarColour = Color.Gray;
        /// <summary>
        /// Maps a worksheet column index to the picture width, in inches, last applied to it. With
        /// auto-fit on, the first image in a column sets that column's width, even if this narrows
        /// it. Later images can only widen it. Cleared at the start of each table.
        /// </summary>
        private readonly Dictionary<int, double> fittedColumnWidths = new Dictionary<int, double>();

        /// <summary>
        /// Order matters. Rows must be written before ApplyColumnWidths, and ApplyColumnWidths must
        /// run before the colour scales, because each step reads the cursor position that the
        /// previous step left behind.
        /// </summary>
        internal override void WriteElement(Worksheet worksheet, SheetLayoutState exportContext, BaseReportElement elementInfo)
        {
            ReportHelpers.RequireNotNull(worksheet, "worksheet");
            ReportHelpers.RequireNotNull(exportContext, "exportContext");
            ReportHelpers.RequireNotNull(elementInfo, "elementInfo");

            // Without this, a column fitted while writing an earlier table would count as already
            // fitted, and the first image of this table could no longer set that column's width.
            fittedColumnWidths.Clear();

            // The table begins where the previous element ended, on the current row.
            // ApplyColumnWidths later measures the element's height from LastElementStartRow.
            exportContext.CurrentColumn = exportContext.LastElementEndColumn;
            exportContext.LastElementStartRow = exportContext.CurrentCellRow;

            // Captured before any writing moves the cursor. Data bars, colour scales and the list
            // object all need the block's top-left corner.
            var startColumn = exportContext.LastElementEndColumn;
            var startRow = exportContext.CurrentCellRow;

            var table = GroupTableCast.Convert(elementInfo);
            ReportHelpers.ValidateGroupTableRows(table);

            // Both renderers receive the table and the bitmap flag. They must exist before
            // WriteRow, because the cell writers embed heatmap and thumb plot images through them.
            thumbPlotRenderer = new TableLayout2(table, exportContext.RenderThumbPlotsAsBitmap);
            heatmapRenderer = new HeatmapRenderer(table, exportContext.RenderThumbPlotsAsBitmap);

            if (table.Header != null)
            {
                // An explicit header height is set before the header cells are written.
                // WriteHeader then leaves this row out of row auto-fit.
                if (table.Header.RowHeightSpecified)
                {
                    worksheet.Cells.Rows[exportContext.CurrentCellRow].Height = table.Header.RowHeight;
                }

                // The header row is written unless DisplayHeaderRow is explicitly false; an
                // unspecified flag counts as shown. ApplyColourScales repeats this test to skip
                // one row for the header.
                if (!table.Header.DisplayHeaderRowSpecified
                    || table.Header.DisplayHeaderRow)
                {
                    WriteHeader(worksheet, exportContext, table);
                }
            }

            // WriteRow moves CurrentCellRow down by the row's span, so consecutive table rows
            // stack without gaps.
            for (var rowIndex = 0; rowIndex < table.Row.Length; rowIndex++)
            {
                WriteRow(worksheet, exportContext, table, rowIndex);

                // Group separators are applied after each row only in vertical orientation, and
                // are skipped for rows that contain merge-left cells.
                if (table.RepOrientation == RepOrientation.Vertical)
                {
                    if (!ReportHelpers.RowHasMergeLeft(table, rowIndex))
                    {
                        CellFormatHelper.ApplyGroupSeparators(worksheet, exportContext, table);
                    }
                }
            }

            // At this point CurrentCellRow is one past the last written row. ApplyColumnWidths
            // relies on that for the bottom border and the element height, and it leaves
            // CurrentColumn at the table's right edge.
            ApplyColumnWidths(worksheet, exportContext, table);

            // endRow is the last written row, and the range includes the header row when one was
            // written. Example: startRow 5, a header and three rows spanning one sheet row each
            // give CurrentCellRow 9 and endRow 8.
            ApplyDataBars(worksheet, table
                , startColumn, startRow, exportContext.CurrentCellRow - 1);

            // After ApplyColumnWidths, CurrentColumn is the first column past the table, so
            // ApplyColourScales clamps its last column to endColumn - 1.
            ApplyColourScales(worksheet, table, startColumn
                , startRow, exportContext.CurrentCellRow - 1, exportContext.CurrentColumn);

            // Runs last. It clears cell formats over the area and reapplies only the default font,
            // so styling written earlier inside that area is replaced.
            if (table.InsertAsSpecified
                && table.InsertAs == InsertAs.ListObject)
            {
                InsertAsListObject(worksheet, table, exportContext, startColumn
                    , startRow, exportContext.CurrentCellRow - 1);
            }
        }

        /// <summary>
        /// Writes one header row at the cursor: either a title that spans all columns, or one cell
        /// per header column. Afterwards the cursor moves to the next row and back to the table's
        /// left edge.
        /// </summary>
        private void WriteHeader(Worksheet worksheet, SheetLayoutState context, GroupTable table)
        {
            if (!string.IsNullOrEmpty(table.Header.TitleHeader))
            {
                WriteTitleHeader(worksheet, context, table);
            }
            else
            {
                for (var columnIndex = 0; columnIndex < table.Header.Col.Length; columnIndex++)
                {
                    // Captured before the cell writer advances CurrentColumn, so the auto-fit list
                    // records the column where this header cell starts.
                    var headerColumn = context.CurrentColumn;

                    // A plain cell is written when orientation is vertical or the column holds at
                    // most one rep. Otherwise the header spans the column's reps horizontally.
                    if (table.RepOrientation == RepOrientation.Vertical
                        || ReportHelpers.MaxRepCount(table, columnIndex) == 1)
                    {
                        WriteSingleRepHeaderCell(worksheet, context,
                            table, columnIndex);
                    }
                    else
                    {
                        WriteMultiRepHeaderCell(worksheet, context,
                            table, columnIndex);
                    }

                    // && binds tighter than ||, so this reads AutoFitColumns ||
                    // (AutoFitExcelSpecified && AutoFitExcel). A table-wide auto-fit therefore
                    // overrides any per-column setting.
                    if (table.AutoFitColumns || table.Header.Col[columnIndex].AutoFitExcelSpecified &&
                        table.Header.Col[columnIndex].AutoFitExcel)
                    {
                        context.HeaderCellToAutoFit.Add(new Point2D<int>(context.CurrentCellRow, headerColumn));
                    }
                }
            }

            // Equivalent to !RowHeightSpecified && (!AutoFitRowSpecified || AutoFitRow). The row
            // is queued for height auto-fit unless it has an explicit height or AutoFitRow is
            // explicitly false.
            if (!table.Header.RowHeightSpecified
                && (!table.Header.AutoFitRowSpecified ||
                (table.Header.AutoFitRowSpecified && table.Header.AutoFitRow)))
            {
                context.AddRowIndex(context.CurrentCellRow);
            }

            context.CurrentCellRow++;
            context.CurrentColumn = context.LastElementEndColumn;
        }

        #region Group Header
        /// <summary>
        /// The title replaces the per-column headers with one merged cell as wide as the whole
        /// table, as computed by ReportHelpers.ComputeTotalColumns.
        /// </summary>
        private void WriteTitleHeader(Worksheet worksheet, SheetLayoutState context, GroupTable table)
        {
            var totalColumns = ReportHelpers.ComputeTotalColumns(table);
            var titleCell = worksheet.Cells[context.CurrentCellRow, context.CurrentColumn];

            CellFormatHelper.ApplyDefaultHeaderStyle(titleCell);

            CellFormatHelper.WriteCellValue(titleCell, table.Header.TitleHeader, true);

            // Borders go onto every cell of the span before merging. Each call passes the cell's
            // offset and the last offset, totalColumns - 1.
            for (var columnOffset = 0; columnOffset < totalColumns; columnOffset++)
            {
                CellFormatHelper.ApplyTableBorders
                    (worksheet.Cells[context.CurrentCellRow,
                        context.CurrentColumn + columnOffset], table,
                        columnOffset, totalColumns - 1);
            }

            // Merges one row across totalColumns. Example: a title at column 2 in a four-column
            // table merges columns 2 to 5.
            worksheet.Cells.Merge(titleCell.Row, titleCell.Column, 1, totalColumns);
            if (table.AutoFitColumns)
            {
                context.HeaderCellToAutoFit.Add(new Point2D<int>(titleCell.Row, titleCell.Column));
            }

            context.CurrentColumn += totalColumns;
        }
        #endregion
        #region Horizontal Header Cells
        /// <summary>
        /// Writes one header cell and, when MergeColumns exceeds 1, styles the extra cells and
        /// merges across them. The cursor advances by the merged width.
        /// </summary>
        private void WriteSingleRepHeaderCell(Worksheet worksheet, SheetLayoutState context, GroupTable table, int columnIndex)
        {
            var headerCells = table.Header.Col;
            var headerCell = worksheet.Cells[context.CurrentCellRow, context.CurrentColumn];

            CellFormatHelper.ApplyHeaderCellStyle(headerCell, table, columnIndex, true, context);

            CellFormatHelper.ApplyTableBorders(headerCell, table, columnIndex);

            // A null header value is written as an empty string.
            var headerText = headerCells[columnIndex].Value ?? string.Empty;
            // -1 is passed for both the row and the rep position, as in every header call to this
            // helper.
            CellFormatHelper.WriteCellValue(headerCell, headerText,
                ReportHelpers.IsColumnTextFormatted(table, columnIndex, -1, -1));

            var columnsUsed = 1;

            if (headerCells[columnIndex].MergeColumns > 1)
            {
                // The loop starts at 1 because the first cell was styled above. The extra cells
                // are styled before the merge so that the whole merged region matches.
                for (var columnOffset = 1; columnOffset < headerCells[columnIndex].MergeColumns; columnOffset++)
                {
                    CellFormatHelper.ApplyHeaderCellStyle
                        (worksheet.Cells[context.CurrentCellRow, context.CurrentColumn + columnOffset],
                        table, columnIndex, true, context);
                }

                worksheet.Cells.Merge(headerCell.Row, headerCell.Column, 1, (int)headerCells[columnIndex].MergeColumns);
                // Example: MergeColumns 3 merges three cells and moves the cursor three columns.
                columnsUsed = (int)headerCells[columnIndex].MergeColumns;
            }

            context.CurrentColumn += columnsUsed;
        }

        /// <summary>
        /// Writes a header over a column whose cells hold several reps. In horizontal orientation
        /// the header spans one sheet column per rep.
        /// </summary>
        private void WriteMultiRepHeaderCell(Worksheet worksheet, SheetLayoutState context, GroupTable table, int columnIndex)
        {
            var headerCells = table.Header.Col;
            var headerCell = worksheet.Cells[context.CurrentCellRow, context.CurrentColumn];
            var columnsUsed = 1;

            if (table.RepOrientation == RepOrientation.Horizontal)
            {
                // Example: three reps at column 4 style columns 4 to 6, merge them, and advance
                // the cursor by 3.
                var repCount = ReportHelpers.MaxRepCount(table, columnIndex);

                for (var columnOffset = 0; columnOffset < repCount; columnOffset++)
                {
                    CellFormatHelper.ApplyHeaderCellStyle
                        (worksheet.Cells[context.CurrentCellRow, context.CurrentColumn + columnOffset],
                        table, columnIndex, true, context);
                }

                worksheet.Cells.Merge(headerCell.Row, headerCell.Column, 1, repCount);
                columnsUsed = repCount;
            }
            else if (headerCells[columnIndex].MergeColumns > 1)
            {
                for (var columnOffset = 0; columnOffset < headerCells[columnIndex].MergeColumns; columnOffset++)
                {
                    CellFormatHelper.ApplyHeaderCellStyle
                        (worksheet.Cells[context.CurrentCellRow, context.CurrentColumn + columnOffset],
                        table, columnIndex, true, context);
                }

                worksheet.Cells.Merge(headerCell.Row, headerCell.Column, 1, (int)headerCells[columnIndex].MergeColumns);
                columnsUsed = (int)headerCells[columnIndex].MergeColumns;
            }
            else
            {
                CellFormatHelper.ApplyHeaderCellStyle(headerCell, table, columnIndex, true, context);
            }

            // The value is written after styling and merging. Unlike the single-rep header, a null
            // Value is passed through unchanged.
            CellFormatHelper.WriteCellValue(headerCell, headerCells[columnIndex].Value,
                ReportHelpers.IsColumnTextFormatted(table, columnIndex, -1, -1));

            context.CurrentColumn += columnsUsed;
        }
        #endregion
        #region Table Rows/Cells
        /// <summary>
        /// Writes every column of one table row, then applies the row height and moves the cursor
        /// down by the row's span and back to the left edge.
        /// </summary>
        private void WriteRow(Worksheet worksheet, SheetLayoutState context, GroupTable table, int rowIndex)
        {
            var row = table.Row[rowIndex];

            for (var columnIndex = 0; columnIndex < row.Col.Length; columnIndex++)
            {
                // Whether a column is single-rep is decided across all rows, so a column uses the
                // same layout in every row.
                if (IsSingleRepColumn(table, columnIndex))
                {
                    WriteSingleRepCell(worksheet, context, table, rowIndex, columnIndex);
                }
                else
                {
                    WriteMultiRepCell(worksheet, context, table, rowIndex, columnIndex);
                }
            }

            ApplyRowHeight(worksheet, context, row);

            // rowSpan is the number of sheet rows this table row occupies, as reported by
            // CellFormatHelper.GetMaxRowSpan.
            var rowSpan = CellFormatHelper.GetMaxRowSpan(table, rowIndex,
                out var repRows);
            context.CurrentCellRow += rowSpan;

            context.CurrentColumn = context.LastElementEndColumn;
        }

        /// <summary>
        /// A single multi-rep cell in any row switches the whole column to WriteMultiRepCell. Every
        /// row must have a cell at columnIndex.
        /// </summary>
        private bool IsSingleRepColumn(GroupTable table, int columnIndex)
        {
            return table.Row.All(row => IsSingleRepCell(row.Col[columnIndex]));
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, a cell is single when Rep is null, Rep is
        /// empty, or Rep has exactly one rep whose XY data fits in one cell. Two reps make it
        /// multi-rep.
        /// </summary>
        private bool IsSingleRepCell(TableCell tableCell)
        {
            var reps = tableCell.Rep;
            return reps is null || !reps.Any() || reps.Length <= 1 && AllRepsSingleChunk(reps);
        }

        private bool AllRepsSingleChunk(IReadOnlyList<TableCellRep> reps)
        {
            return reps.All(IsSingleChunkRep);
        }

        /// <summary>
        /// A rep fits one cell when it has no chunks, RepMatrixColumns is unset or 0, or the chunk
        /// count is at most RepMatrixColumns. Example: six chunks with RepMatrixColumns 3 need two
        /// cells, which matches WriteXYData's paging.
        /// </summary>
        private bool IsSingleChunkRep(TableCellRep rep)
        {
            return rep.XYData?.Chunk?.Any() != true || !rep.XYData.RepMatrixColumnsSpecified || rep.XYData.RepMatrixColumns == 0 ||
                rep.XYData.Chunk.Length <= rep.XYData.RepMatrixColumns;
        }

        /// <summary>
        /// A nonzero explicit height, in pixels, wins. Otherwise an AutoFit row is queued for later
        /// auto-fit. A height of 0 counts as unspecified.
        /// </summary>
        private static void ApplyRowHeight(Worksheet worksheet, SheetLayoutState context, TableRow row)
        {
            if (row.RowHeightSpecified && row.RowHeight != 0)
            {
                worksheet.Cells.SetRowHeightPixel(context.CurrentCellRow, (int)row.RowHeight);
            }
            else if (row.AutoFit)
            {
                context.AddRowIndex(context.CurrentCellRow);
            }
        }

        /// <summary>
        /// Content is chosen in this order: rep heatmap, rep thumb plot, cell thumb plot, rep XY
        /// data, cell XY data, stock image, then the plain value. The cell is then merged over
        /// rowSpan × mergeWidth.
        /// </summary>
        private void WriteSingleRepCell(Worksheet worksheet, SheetLayoutState context, GroupTable table, int rowIndex, int columnIndex)
        {
            var row = table.Row[rowIndex];
            var tableCell = row.Col[columnIndex];

            // A merge-left cell writes nothing and does not advance the cursor, because the cell
            // to its left already covers this column through its merge width.
            if (tableCell.MergeLeftSpecified && tableCell.MergeLeft)
            {
                return;
            }

            var targetCell = worksheet.Cells[context.CurrentCellRow, context.CurrentColumn];

            // The first rep's colours are copied onto the table cell before styling. Unlike in
            // WriteMultiRepCell, this change is not undone afterwards.
            if (tableCell.Rep != null)
            {
                if (!string.IsNullOrEmpty(tableCell.Rep[0].BackColour))
                {
                    tableCell.BackColour = tableCell.Rep[0].BackColour;
                }

                if (!string.IsNullOrEmpty(tableCell.Rep[0].ForeColour))
                {
                    tableCell.ForeColour = tableCell.Rep[0].ForeColour;
                }
            }

            // Rows that contain merge-left cells get thin top and bottom borders on each cell
            // written below.
            var rowHasMergeLeft = ReportHelpers.RowHasMergeLeft(table, rowIndex);
            CellFormatHelper.ApplyBodyCellStyle(targetCell, table
                , context, rowIndex, columnIndex, true, 1, true);

            CellFormatHelper.ApplyCellBorders(targetCell
                , table, rowIndex, columnIndex, 1);

            if (rowHasMergeLeft)
            {
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.BottomBorder, CellBorderType.Thin);
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.TopBorder, CellBorderType.Thin);
            }

            if (tableCell.Rep?[0]?.Heatmap != null)
            {
                InsertHeatmap(targetCell, tableCell.Rep[0].Heatmap,
                    table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }
            else if (tableCell.Rep?[0].ThumbPlot != null)
            {
                InsertThumbPlot(targetCell, tableCell.Rep[0].ThumbPlot,
                    table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }
            else if (tableCell.ThumbPlot != null)
            {
                InsertThumbPlot(targetCell, tableCell.ThumbPlot,
                    table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }
            else if (tableCell.Rep?[0].XYData != null)
            {
                WriteXYData(targetCell, tableCell.Rep[0].XYData);
            }
            else if (tableCell.XYData != null)
            {
                WriteXYData(targetCell, tableCell.XYData);
            }
            else if (tableCell.StockImage != null || tableCell.StockImageIconSpecified)
            {
                // A StockImage object's Type takes precedence over the StockImageIcon enum value.
                InsertStockImage(targetCell, tableCell,
                    tableCell.StockImage != null ? tableCell.StockImage.Type : tableCell.StockImageIcon,
                    table.AutoFitColumns, false);
            }
            else
            {
                CellFormatHelper.WriteTableCell(
                    context, tableCell, targetCell,
                    ReportHelpers.IsColumnTextFormatted(table, columnIndex, -1, -1));
            }

            // A rep-level icon is inserted in addition to whatever content was written above.
            if (tableCell.Rep != null)
            {
                if (tableCell.Rep[0].StockImageIconSpecified)
                {
                    InsertStockImage(targetCell, tableCell, tableCell.Rep[0].StockImageIcon,
                        table.AutoFitColumns, true);
                }
            }

            var columnsUsed = 1;

            var rowSpan = CellFormatHelper.GetMaxRowSpan(table, rowIndex, out var repRows);
            var mergeWidth = 1;

            // The width is the count of merge-left cells to the right plus 1, raised to the
            // header's MergeColumns if that is larger. Example: two merged neighbours give 3, and
            // a header MergeColumns of 4 raises it to 4. GetCellMergeWidth applies the same rule,
            // so keep the two in step.
            var mergedColumns = ReportHelpers.CountMergedColumns(table, row, columnIndex);
            if (mergedColumns != 0)
            {
                mergeWidth = mergedColumns + 1;
            }

            if (table.Header != null)
            {
                var headerMergeColumns = (int)table.Header.Col[columnIndex].MergeColumns;
                if (headerMergeColumns > mergeWidth)
                {
                    mergeWidth = headerMergeColumns;
                }
            }

            if (rowSpan > 1 || mergeWidth > 0)
            {
                // Styles the rest of the first sheet row, columns 1 to mergeWidth - 1. The loop
                // below styles every later row across all columns, so the merge covers uniformly
                // styled cells.
                for (var columnOffset = 1; columnOffset < mergeWidth; columnOffset++)
                {
                    var spanCell = worksheet.Cells[context.CurrentCellRow,
                        context.CurrentColumn + columnOffset];
                    CellFormatHelper.ApplyBodyCellStyle(spanCell, table, context,
                        rowIndex, columnIndex, true, columnOffset, false);

                    if (rowHasMergeLeft)
                    {
                        CellFormatHelper.ApplyBorder(spanCell, table,
                            BorderType.TopBorder, CellBorderType.Thin);
                    }

                    if (rowHasMergeLeft && rowSpan == 1)
                    {
                        CellFormatHelper.ApplyBorder(spanCell, table,
                            BorderType.BottomBorder, CellBorderType.Thin);
                    }
                }

                for (var rowOffset = 1; rowOffset < rowSpan; rowOffset++)
                {
                    var spanCell = worksheet.Cells[
                        context.CurrentCellRow + rowOffset,
                        context.CurrentColumn];
                    CellFormatHelper.ApplyBodyCellStyle(spanCell, table, context,
                        rowIndex, columnIndex, true, rowOffset, false);

                    // In merge-left rows only the block's last sheet row gets the thin bottom
                    // border, so no lines appear inside the merged area.
                    if (rowHasMergeLeft && rowOffset == rowSpan - 1)
                    {
                        CellFormatHelper.ApplyBorder(spanCell, table,
                            BorderType.BottomBorder, CellBorderType.Thin);
                    }

                    for (var columnOffset = 1; columnOffset < mergeWidth; columnOffset++)
                    {
                        var innerCell = worksheet.Cells[
                            context.CurrentCellRow + rowOffset,
                            context.CurrentColumn + columnOffset];
                        CellFormatHelper.ApplyBodyCellStyle(innerCell, table, context,
                            rowIndex, columnIndex, true, columnOffset, false);

                        if (rowHasMergeLeft && rowOffset == rowSpan - 1)
                        {
                            CellFormatHelper.ApplyBorder(
                                innerCell, table, BorderType.BottomBorder, CellBorderType.Thin);
                        }
                    }
                }

                worksheet.Cells.Merge(targetCell.Row, targetCell.Column, rowSpan, mergeWidth);

                columnsUsed = mergeWidth;
            }

            context.RecordCustomFontRow(0);
            // The cursor advances by the merged width, so the next column begins right after this
            // block.
            context.CurrentColumn += columnsUsed;
        }

        /// <summary>
        /// Renders the heatmap (small PNG when the bitmap flag is set, large otherwise), anchors it
        /// at the cell, and grows the row to fit. Column width follows the fittedColumnWidths rule.
        /// The row never shrinks.
        /// </summary>
        private void InsertHeatmap(Cell targetCell, Heatmap heatmap, bool autoFitColumns, bool renderAsBitmap)
        {
            var cells = targetCell.Worksheet.Cells;

            var imageStream = renderAsBitmap
                ? heatmapRenderer.GetSmallSizePng(heatmap)
                : heatmapRenderer.GetLargeSizePng(heatmap);

            var pictureIndex =
                targetCell.Worksheet.Pictures.Add(targetCell.Row, targetCell.Column, ReportImageLoader.ConvertToPng(imageStream));
            var picture = targetCell.Worksheet.Pictures[pictureIndex];

            // Example: a 0.2-inch row with a 0.5-inch picture becomes 0.5 inches, while a 0.8-inch
            // row stays as it is.
            if (cells.GetRowHeightInch(targetCell.Row) < picture.HeightInch)
            {
                cells.SetRowHeightInch(targetCell.Row, picture.HeightInch);
            }

            // Example: with auto-fit on, a 2-inch column and a 1-inch first picture set the column
            // to 1 inch. A second picture of 0.8 inches leaves it unchanged.
            if (cells.GetColumnWidthInch(targetCell.Column) < picture.WidthInch ||
                (autoFitColumns && !fittedColumnWidths.ContainsKey(targetCell.Column)))
            {
                cells.SetColumnWidthInch(targetCell.Column, picture.WidthInch);
                fittedColumnWidths[targetCell.Column] = picture.WidthInch;
            }
        }

        /// <summary>
        /// Same sizing as InsertHeatmap, but the image comes from the thumb plot renderer.
        /// </summary>
        private void InsertThumbPlot(Cell targetCell, ThumbPlot thumbPlot, bool autoFitColumns, bool renderAsBitmap)
        {
            var imageStream = renderAsBitmap
                ? thumbPlotRenderer.GetSmallSizePng(thumbPlot)
                : thumbPlotRenderer.GetLargeSizePng(thumbPlot);
            var pictureIndex = targetCell.Worksheet.Pictures.Add(targetCell.Row, targetCell.Column, ReportImageLoader.ConvertToPng(imageStream));

            var picture = targetCell.Worksheet.Pictures[pictureIndex];

            if (targetCell.Worksheet.Cells.GetRowHeightInch(targetCell.Row) < picture.HeightInch)
            {
                targetCell.Worksheet.Cells.SetRowHeightInch(targetCell.Row, picture.HeightInch);
            }

            if (targetCell.Worksheet.Cells.GetColumnWidthInch(targetCell.Column) < picture.WidthInch ||
                autoFitColumns && !fittedColumnWidths.ContainsKey(targetCell.Column))
            {
                targetCell.Worksheet.Cells.SetColumnWidthInch(targetCell.Column, picture.WidthInch);
                fittedColumnWidths[targetCell.Column] = picture.WidthInch;
            }
        }

        /// <summary>
        /// Walks rowSpan × maxRepCount sheet cells. In vertical orientation every step moves one
        /// row down. In horizontal orientation each column takes rowSpan cells before wrapping to
        /// the top of the next column. Example: rowSpan 2 and three reps fill
        /// (r0,c0),(r1,c0),(r0,c1),(r1,c1),(r0,c2),(r1,c2), and the cursor moves 3 columns.
        /// </summary>
        private void WriteMultiRepCell(Worksheet worksheet, SheetLayoutState context, GroupTable table, int rowIndex, int columnIndex)
        {
            var row = table.Row[rowIndex];
            var tableCell = row.Col[columnIndex];

            if (tableCell.MergeLeftSpecified && tableCell.MergeLeft)
            {
                return;
            }

            var rowOffset = 0;
            var columnOffset = 0;
            var maxRepCount = CellFormatHelper.GetMaxRepCount(table, columnIndex);

            var rowSpan = CellFormatHelper.GetMaxRowSpan(table, rowIndex, out var repRows);

            // Saved so that the per-rep colour overrides below can be undone after each cell.
            var backColour = tableCell.BackColour;
            var foreColour = tableCell.ForeColour;

            var mergeWidth =
                GetCellMergeWidth(table, columnIndex, row);
            var repCellIndex = 0;
            var currentRep = TableCellRepHolder.Cell;

            var cellCount = rowSpan * maxRepCount;
            for (var cellIndex = 0; cellIndex < cellCount; cellIndex++)
            {
                // -1 means no rep starts at this cell, so the previous rep continues over it.
                var repIndex = GetRepIndex(table.RepOrientation
                    , cellIndex, rowSpan, repRows);

                var previousRep = currentRep;
                // With no Rep array, TableCellRepHolder.Cell is used. An index past the array's
                // end yields null through ElementAtOrDefault.
                currentRep = repIndex != -1
                    ? (tableCell.Rep == null ? TableCellRepHolder.Cell : tableCell.Rep.ElementAtOrDefault(repIndex))
                    : previousRep;

                var text = string.Empty;
                int repPosition;
                // On a horizontal column wrap, the row offset resets, the column advances, and the
                // position becomes -1. It is overwritten below when a rep starts here.
                if (cellIndex != 0 && table.RepOrientation == RepOrientation.Horizontal && cellIndex % rowSpan == 0)
                {
                    rowOffset = 0;
                    repPosition = -1;
                    columnOffset++;
                }
                else
                {
                    repPosition = cellIndex;
                }

                // When a rep starts, repCellIndex resets, so WriteRepCell writes the images and
                // value only on the rep's first cell. The rep's first text and its colours are
                // applied for this cell only.
                if (currentRep != null && (previousRep != currentRep || repIndex != -1))
                {
                    repCellIndex = 0;

                    text = currentRep.Text == null ? StringHolder.Value : currentRep.Text[0];
                    // The rep's position within the cell's Rep array, which sets the style index
                    // and the text-format lookup.
                    repPosition = tableCell.Rep.ToList().IndexOf(currentRep);

                    if (currentRep.BackColour != null)
                    {
                        tableCell.BackColour = currentRep.BackColour;
                    }

                    if (currentRep.ForeColour != null)
                    {
                        tableCell.ForeColour = currentRep.ForeColour;
                    }
                }
                else if (cellIndex == 0)
                {
                    if (tableCell.Text != null)
                    {
                        text = tableCell.Text[0];
                    }
                }

                var repCell = worksheet.Cells[context.CurrentCellRow + rowOffset, context.CurrentColumn + columnOffset];

                WriteRepCell(context, table, rowIndex,
                    columnIndex, tableCell, repPosition, repCell, text, currentRep, repCellIndex);

                ApplyRepBorders(worksheet, context, table,
                    rowIndex, columnIndex, currentRep
                    , cellIndex, repIndex, columnOffset, rowOffset, cellCount
                    , repCell, mergeWidth);

                // Each rep cell is merged across mergeWidth columns within its own sheet row.
                worksheet.Cells.Merge(repCell.Row, repCell.Column, 1, mergeWidth);

                // Restored so that one rep's colours do not carry over to the next rep cell.
                tableCell.BackColour = backColour;
                tableCell.ForeColour = foreColour;

                // The final horizontal step bumps columnOffset, so after the loop it equals the
                // number of rep columns used.
                if (cellIndex == cellCount - 1 && table.RepOrientation == RepOrientation.Horizontal)
                {
                    columnOffset++;
                }
                else
                {
                    rowOffset++;
                }

                context.RecordCustomFontRow(rowOffset);
                repCellIndex++;
            }

            // The cursor moves by mergeWidth in vertical orientation and by the number of rep
            // columns in horizontal orientation.
            if (table.RepOrientation == RepOrientation.Vertical)
            {
                context.CurrentColumn += mergeWidth;
            }
            else
            {
                context.CurrentColumn += columnOffset;
            }
        }

        /// <summary>
        /// In horizontal orientation, the top cell of each column starts the rep whose index equals
        /// the column number (cellIndex / rowSpan). Other cells, and all cells in vertical
        /// orientation, start the rep whose listed start row in repRows equals cellIndex. Callers
        /// treat -1 as no rep starting here.
        /// </summary>
        private static int GetRepIndex(RepOrientation orientation, int cellIndex, int rowSpan, IReadOnlyList<int> repRows)
        {
            var repIndex = -1;

            if (orientation == RepOrientation.Horizontal)
            {
                if (cellIndex % rowSpan == 0)
                {
                    repIndex = cellIndex / rowSpan;
                }
                else if (repRows.Any())
                {
                    repIndex = repRows.IndexOf(repRow => repRow == cellIndex);
                }
            }
            else if (repRows.Any())
            {
                repIndex = repRows.IndexOf(repRow => repRow == cellIndex);
            }

            return repIndex;
        }

        /// <summary>
        /// Counts the merge-left neighbours plus 1, raised to the header's MergeColumns when that
        /// is larger. This is the same rule that WriteSingleRepCell applies inline.
        /// </summary>
        private static int GetCellMergeWidth(GroupTable table, int columnIndex, TableRow row)
        {
            var mergeWidth = 1;
            var mergedColumns = ReportHelpers.CountMergedColumns(table, row, columnIndex);

            if (mergedColumns != 0)
            {
                mergeWidth = mergedColumns + 1;
            }

            if (table.Header != null)
            {
                var headerMergeColumns = (int)table.Header.Col[columnIndex].MergeColumns;
                if (headerMergeColumns > mergeWidth)
                {
                    mergeWidth = headerMergeColumns;
                }
            }

            return mergeWidth;
        }

        /// <summary>
        /// Images (rep heatmap, then rep thumb plot, then cell thumb plot) go only on a rep's first
        /// cell. XY data is written on every cell of the rep, each cell taking its own page of
        /// chunks.
        /// </summary>
        private void WriteRepCell(SheetLayoutState context, GroupTable table, int rowIndex,
            int columnIndex, TableCell tableCell, int repPosition,
            Cell targetCell, string text, TableCellRep rep, int repCellIndex)
        {
            if (rep?.Heatmap != null && repCellIndex == 0)
            {
                InsertHeatmap(targetCell, rep.Heatmap,
                    table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }
            else if (rep?.ThumbPlot != null && repCellIndex == 0)
            {
                // Clearing the text keeps the value written below from adding text over the
                // embedded thumb plot.
                text = string.Empty;

                InsertThumbPlot(targetCell, rep.ThumbPlot
                    , table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }
            else if (repCellIndex == 0 && tableCell?.ThumbPlot != null)
            {
                text = string.Empty;

                InsertThumbPlot(targetCell, tableCell.ThumbPlot,
                    table.AutoFitColumns, context.RenderThumbPlotsAsBitmap);
            }

            if (rep?.XYData != null)
            {
                text = StringHolder.Value;
                WriteXYData(targetCell, rep.XYData, repCellIndex);
            }
            else if (repPosition == 0 && tableCell?.XYData != null)
            {
                text = StringHolder.Value;

                WriteXYData(targetCell, tableCell.XYData, repCellIndex);
            }

            // The style index is repPosition + 1, so a position of -1 (a wrapped cell with no rep)
            // becomes 0.
            CellFormatHelper.ApplyBodyCellStyle(targetCell,
                table, context, rowIndex, columnIndex, true, repPosition + 1, true);

            if (repCellIndex == 0)
            {
                var isTextFormatted = ReportHelpers.IsColumnTextFormatted(
                    table, columnIndex, rowIndex, repPosition);
                CellFormatHelper.WriteCellValue(targetCell, text, isTextFormatted);

                // A rep icon takes precedence over the cell's icon, and at most one icon is
                // inserted.
                StockImageType? stockImageIcon = null;
                if (rep != null && rep.StockImageIconSpecified)
                {
                    stockImageIcon = rep.StockImageIcon;
                }
                else if (tableCell != null && tableCell.StockImageIconSpecified)
                {
                    stockImageIcon = tableCell.StockImageIcon;
                }

                if (stockImageIcon != null)
                {
                    InsertStockImage(targetCell, tableCell
                        , stockImageIcon.Value, table.AutoFitColumns, true);
                }
            }
        }

        /// <summary>
        /// Merge-left rows get a thin top border on the first cell and a thin bottom border on the
        /// last. A rep with RepSeparator gets a dotted top border where a new rep starts (vertical,
        /// except the first cell) or a dotted left border on every cell outside the first column
        /// (horizontal).
        /// </summary>
        private static void ApplyRepBorders(Worksheet worksheet, SheetLayoutState context, GroupTable table,
            int rowIndex, int columnIndex, TableCellRep rep,
            int cellIndex, int repIndex, int columnOffset, int rowOffset, int cellCount, Cell targetCell, int mergeWidth)
        {
            var rowHasMergeLeft = ReportHelpers.RowHasMergeLeft(table, rowIndex);

            bool drawRowSeparator;
            if (rep != null && rep.RepSeparator &&
                table.RepOrientation == RepOrientation.Vertical && cellIndex != 0)
            {
                drawRowSeparator = repIndex != -1;
            }
            else
            {
                drawRowSeparator = false;
            }

            bool drawColumnSeparator;
            if (rep != null && rep.RepSeparator && table.RepOrientation == RepOrientation.Horizontal)
            {
                drawColumnSeparator = columnOffset != 0;
            }
            else
            {
                drawColumnSeparator = false;
            }

            var drawTopBorder = rowHasMergeLeft && cellIndex == 0;
            var drawBottomBorder = rowHasMergeLeft && cellIndex == cellCount - 1;

            if (drawTopBorder)
            {
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.TopBorder, CellBorderType.Thin);
            }

            if (drawBottomBorder)
            {
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.BottomBorder, CellBorderType.Thin);
            }

            if (drawRowSeparator)
            {
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.TopBorder, CellBorderType.Dotted);
            }

            if (drawColumnSeparator)
            {
                CellFormatHelper.ApplyBorder(targetCell, table,
                    BorderType.LeftBorder, CellBorderType.Dotted);
            }

            // The span cells of each rep row are restyled and receive the merge-left borders, but
            // not the separators, which belong only to the leftmost cell.
            for (var mergeOffset = 1; mergeOffset < mergeWidth; mergeOffset++)
            {
                var spanCell = worksheet.Cells[context.CurrentCellRow + rowOffset, context.CurrentColumn + columnOffset + mergeOffset];
                CellFormatHelper.ApplyBodyCellStyle(spanCell, table, context,
                    rowIndex, columnIndex, true, cellIndex + 1, false);

                if (drawTopBorder)
                {
                    CellFormatHelper.ApplyBorder(spanCell, table,
                        BorderType.TopBorder, CellBorderType.Thin);
                }

                if (drawBottomBorder)
                {
                    CellFormatHelper.ApplyBorder(spanCell, table,
                        BorderType.BottomBorder, CellBorderType.Thin);
                }
            }
        }
        #endregion
        /// <summary>
        /// Joins the chunks, each translated through TemplateTextResolver, with spaces, then
        /// strikes through flagged chunks. With RepMatrixColumns N &gt; 0, cell k shows chunks k*N
        /// up to k*N + N - 1; for example, N 3 with seven chunks gives 0–2, 3–5 and 6. Without N,
        /// only cell 0 writes anything.
        /// </summary>
        private void WriteXYData(Cell targetCell, XYData xyData, int repCellIndex = 0)
        {
            XYDataChunk[] chunks;
            if (xyData.RepMatrixColumnsSpecified && xyData.RepMatrixColumns != 0)
            {
                int startIndex = (repCellIndex == 0) ? 0 : (repCellIndex * xyData.RepMatrixColumns);

                chunks = xyData.Chunk.Skip(startIndex).Take(xyData.RepMatrixColumns).ToArray();
            }
            else if (repCellIndex != 0)
            {
                return;
            }
            else
            {
                chunks = xyData.Chunk;
            }

            ReportWorkbookHelpers.SetTextValue(targetCell, string.Join(" ", chunks.Select(chunk => TemplateTextResolver.TranslateExpression(chunk.Text.First()))));

            // The offsets use each chunk's raw text length plus one for the joining space.
            // Example: 'ab' and 'cde' give the ranges (0,2) and (3,3).
            var textPosition = 0;
            foreach (var chunk in chunks)
            {
                var textLength = chunk.Text.First().Length;
                // A flag takes effect only when IsFlaggedSpecified is also set.
                if (chunk.IsFlagged && chunk.IsFlaggedSpecified)
                {
                    targetCell.Characters(textPosition, textLength).Font.IsStrikeout = true;
                }

                textPosition += textLength + 1;
            }
        }
        #region Footer (Summary)
        /// <summary>
        /// Walks the columns again from the left edge, stepping the cursor by each column's written
        /// width. It hands auto-fit columns to AdvanceColumnPosition, applies explicit widths,
        /// optionally borders the last row, and then advances the layout state past this table.
        /// </summary>
        private void ApplyColumnWidths(Worksheet worksheet, SheetLayoutState context, GroupTable table)
        {
            var columnWidths = CellFormatHelper.GetColumnWidths(table);
            context.CurrentColumn = context.LastElementEndColumn;

            if (table.Header != null)
            {
                for (var columnIndex = 0; columnIndex < table.Header.Col.Length; columnIndex++)
                {
                    var headerCell = table.Header.Col[columnIndex];

                    var repCount = ReportHelpers.MaxRepCount(table, columnIndex);
                    var hasThumbPlot = ReportHelpers.HasThumbPlot(table, columnIndex) ||
                        ReportHelpers.HasColumnThumbPlot(table, columnIndex);

                    // Both branches apply only to unmerged columns without thumb plots. Thumb plot
                    // columns are sized by InsertThumbPlot instead.
                    if (table.AutoFitColumns && headerCell.MergeColumns == 1 && !hasThumbPlot)
                    {
                        CellFormatHelper.AdvanceColumnPosition(context, table, repCount);
                    }
                    else if (headerCell.AutoFit && headerCell.MergeColumns == 1 && !hasThumbPlot)
                    {
                        CellFormatHelper.AdvanceColumnPosition(context, table, repCount);
                    }

                    // Mirrors the header layout: one sheet column per rep when horizontal, or
                    // MergeColumns when it exceeds 1. Example: three horizontal reps give a span
                    // of 3.
                    var columnSpan = 1;

                    if (table.RepOrientation == RepOrientation.Horizontal)
                    {
                        columnSpan = repCount;
                    }
                    else if (headerCell.MergeColumns > 1)
                    {
                        columnSpan = (int)headerCell.MergeColumns;
                    }

                    // An explicit width is applied only to unmerged header columns. In horizontal
                    // orientation it is copied to each rep column.
                    if (columnWidths[columnIndex].HasValue)
                    {
                        if (headerCell.MergeColumns == 1)
                        {
                            if (table.RepOrientation == RepOrientation.Horizontal)
                            {
                                for (var columnOffset = 0; columnOffset < repCount; columnOffset++)
                                {
                                    worksheet.Cells.Columns[context.CurrentColumn + columnOffset].Width =
                                        (double)columnWidths[columnIndex];
                                }
                            }
                            else
                            {
                                worksheet.Cells.Columns[context.CurrentColumn].Width = (double)columnWidths[columnIndex];
                            }
                        }
                    }

                    context.CurrentColumn += columnSpan;
                }
            }
            else
            {
                // Without a header, the column count comes from the first row, so this branch
                // requires at least one row.
                var firstRow = table.Row[0];
                var columnCount = firstRow?.Col.Length ?? 0;

                for (var columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    var repCount = ReportHelpers.MaxRepCount(table, columnIndex);
                    var hasThumbPlot = ReportHelpers.HasThumbPlot(table, columnIndex);

                    if (table.AutoFitColumns && !hasThumbPlot)
                    {
                        CellFormatHelper.AdvanceColumnPosition(context, table, repCount);
                    }

                    var columnSpan = 1;

                    if (table.RepOrientation == RepOrientation.Horizontal)
                    {
                        columnSpan = repCount;
                    }

                    if (columnWidths[columnIndex].HasValue)
                    {
                        if (table.RepOrientation == RepOrientation.Horizontal)
                        {
                            for (var columnOffset = 0; columnOffset < repCount; columnOffset++)
                            {
                                worksheet.Cells.Columns[context.CurrentColumn + columnOffset].Width =
                                    (double)columnWidths[columnIndex];
                            }
                        }
                        else
                        {
                            worksheet.Cells.Columns[context.CurrentColumn].Width = (double)columnWidths[columnIndex];
                        }
                    }

                    context.CurrentColumn += columnSpan;
                }
            }

            // Draws a thin bottom border across the table's width on the last written row, one row
            // above the cursor.
            if (table.DisplayTableBorder)
            {
                for (var column = context.LastElementEndColumn; column < context.CurrentColumn; column++)
                {
                    var lastRowCell = worksheet.Cells[context.CurrentCellRow - 1, column];
                    var style = lastRowCell.GetStyle();

                    CellFormatHelper.SetBorderLine(style, BorderType.BottomBorder, table.TableBorderColour, CellBorderType.Thin);
                    lastRowCell.SetStyle(style);
                }
            }

            // Example: LastElementStartRow 5 and CurrentCellRow 10 give a height of 5, which
            // raises CurrentElementSetHeight if it is smaller. The next element starts at this
            // table's right edge.
            context.LastElementEndColumn = context.CurrentColumn;
            var elementHeight = context.CurrentCellRow - context.LastElementStartRow;
            if (elementHeight > context.CurrentElementSetHeight)
            {
                context.CurrentElementSetHeight = elementHeight;
            }

            context.CurrentColumn = context.LastElementEndColumn;
        }
        #endregion
        #region Settings
        /// <summary>
        /// The area spans startRow to endRow and the first row's Col.Length columns. Formats are
        /// cleared, a list object with a header row is added, and the default font is restored on
        /// each cell, because clearing removed it.
        /// </summary>
        private void InsertAsListObject(Worksheet worksheet, GroupTable table, SheetLayoutState context,
            int startColumn, int startRow, int endRow)
        {
            var area = CellArea.CreateCellArea(startRow, startColumn,
                endRow, startColumn + table.Row.First().Col.Length - 1);

            worksheet.Cells.ClearFormats(area);

            var listObjectIndex = worksheet.ListObjects.Add(area.StartRow,
                area.StartColumn, area.EndRow, area.EndColumn, true);
            var listObject = worksheet.ListObjects[listObjectIndex];
            listObject.TableStyleType = ToTableStyleType(table.TableStyle);
            listObject.ShowHeaderRow = true;

            for (var rowIndex = startRow; rowIndex <= endRow; rowIndex++)
            {
                for (var columnIndex = startColumn; columnIndex < startColumn + table.Row.First().Col.Length; columnIndex++)
                {
                    var cell = worksheet.Cells[rowIndex, columnIndex];

                    var style = cell.GetStyle();

                    FontFormatter.ApplyDefaultFont(style.Font, context);

                    cell.SetStyle(style);
                }
            }
        }
        #endregion
        /// <summary>
        /// Covers six ExcelTableStyle values. Any other value throws ArgumentOutOfRangeException,
        /// which ends the list-object insertion.
        /// </summary>
        private TableStyleType ToTableStyleType(ExcelTableStyle tableStyle)
        {
            switch (tableStyle)
            {
                case ExcelTableStyle.Background1: { return TableStyleType.TableStyleMedium2; }
                case ExcelTableStyle.Background2: { return TableStyleType.TableStyleMedium1; }
                case ExcelTableStyle.Background3: { return TableStyleType.TableStyleMedium7; }
                case ExcelTableStyle.Background4: return TableStyleType.TableStyleMedium22;
                case ExcelTableStyle.Background5: { return TableStyleType.TableStyleMedium28; }
                case ExcelTableStyle.Background6: { return TableStyleType.TableStyleMedium4; }
                default: throw new ArgumentOutOfRangeException("tableInfoTableStyle", tableStyle, StringHolder.Value);
            }
        }

        /// <summary>
        /// Tracks each header column's sheet column (areaColumn) and adds a DataBar rule over rows
        /// startRow to endRow wherever one is requested. Example: startColumn 2, with column 0
        /// spanning 1 and column 1 spanning three horizontal reps, puts column 1's bars on columns
        /// 3 to 5.
        /// </summary>
        private void ApplyDataBars(Worksheet worksheet, GroupTable table, int startColumn, int startRow, int endRow)
        {
            var headerCells = table.Header?.Col;
            if (headerCells is null)
            {
                return;
            }

            var areaColumn = startColumn;

            for (var columnIndex = 0; columnIndex < table.Header.Col.Length; columnIndex++)
            {
                var headerCell = table.Header.Col[columnIndex];

                // In vertical orientation the span is MergeColumns when specified, otherwise 1. In
                // horizontal orientation it is the column's largest rep count.
                var columnSpan = table.RepOrientation == RepOrientation.Vertical ?
                    (headerCell.MergeColumnsSpecified ? (int)headerCell.MergeColumns : 1) : ReportHelpers.MaxRepCount(table, columnIndex);

                if (headerCell.ConditionalFormattingSpecified)
                {
                    if (headerCell.ConditionalFormatting == ConditionalFormatting.DataBar)
                    {
                        var formattingIndex = worksheet.ConditionalFormattings.Add();
                        var formatConditions = worksheet.ConditionalFormattings[formattingIndex];

                        var area = new CellArea
                        {
                            StartColumn = areaColumn,
                            EndColumn = areaColumn + columnSpan - 1,
                            StartRow = startRow,
                            EndRow = endRow
                        };

                        var areaIndex = formatConditions.AddArea(area);
                        var conditionIndex = formatConditions.AddCondition(FormatConditionType.DataBar);
                        var condition = formatConditions[conditionIndex];
                        SetDataBarLimits(condition, headerCell);

                        // Sets the bar length range to run from 0 to 100.
                        condition.DataBar.MaxLength = 100;
                        condition.DataBar.MinLength = 0;

                        condition.DataBar.BarFillType = CellFormatHelper.ToDataBarType(headerCell.ConditionalFormattingDataBarFill);
                        condition.DataBar.BarBorder.Type = CellFormatHelper.ToDataBarType(headerCell.ConditionalFormattingDataBarBorder);

                        var fillColour = defaultDataBarColour;

                        if (!string.IsNullOrEmpty(headerCell.ConditionalFormattingDataBarFillColour))
                        {
                            fillColour = ReportHelpers.ParseColor(headerCell.ConditionalFormattingDataBarFillColour);
                        }

                        condition.DataBar.Color = fillColour;

                        // The border uses the explicit border colour if one is given. Otherwise it
                        // takes the fill colour, unless that fill colour is Color.Empty.
                        if (!string.IsNullOrEmpty(headerCell.ConditionalFormattingDataBarBorderColour))
                        {
                            condition.DataBar.BarBorder.Color = ReportHelpers.ParseColor(headerCell.ConditionalFormattingDataBarBorderColour);
                        }
                        else if (fillColour != Color.Empty)
                        {
                            condition.DataBar.BarBorder.Color = fillColour;
                        }
                    }
                }

                areaColumn += columnSpan;
            }
        }

        /// <summary>
        /// Starts from automatic minimum and maximum limits. Each limit becomes a fixed number only
        /// when its string parses with double.TryParse, so null or unparsable text keeps it
        /// automatic. Example: "0" and "50" give fixed limits of 0 to 50.
        /// </summary>
        private void SetDataBarLimits(FormatCondition condition, TableHeaderCell headerCell)
        {
            condition.DataBar.MinCfvo.Type = FormatConditionValueType.AutomaticMin;
            condition.DataBar.MaxCfvo.Type = FormatConditionValueType.AutomaticMax;

            if (double.TryParse(headerCell.ConditionalFormattingDataBarMin, out var limit))
            {
                condition.DataBar.MinCfvo.Type = FormatConditionValueType.Number;
                condition.DataBar.MinCfvo.Value = limit;
            }

            if (double.TryParse(headerCell.ConditionalFormattingDataBarMax, out limit))
            {
                condition.DataBar.MaxCfvo.Type = FormatConditionValueType.Number;
                condition.DataBar.MaxCfvo.Value = limit;
            }
        }

        private void ApplyColourScales(Worksheet worksheet, GroupTable table, int startColumn, int startRow, int endRow, int endColumn)
        {
            // 1 when a header row was written (the same test as in WriteElement), otherwise 0. Row
            // offsets below count from below that header.
            var headerRows = table.Header != null
                && (!table.Header.DisplayHeaderRowSpecified || table.Header.DisplayHeaderRow) ? 1 : 0;
            // Example: startRow 10, a shown header and ColourScalesRowStart 2 give firstRow 13.
            // ColourScalesRowEnd 5 gives lastRow 16, which is then clamped to endRow.
            var firstRow = startRow + (table.ColourScalesRowStartSpecified ? (int)table.ColourScalesRowStart : 0)
                + headerRows;
            var firstColumn = startColumn + (table.ColourScalesColStartSpecified ? (int)table.ColourScalesColStart : 0);
            var lastRow = table.ColourScalesRowEndSpecified ? startRow + (int)table.ColourScalesRowEnd +
                headerRows : endRow;
            // Without an explicit end, the last column is the first row's Col.Length - 1 columns
            // from the start. It is then clamped to the table's last written column.
            var lastColumn = startColumn
                + (table.ColourScalesColEndSpecified ? (int)table.ColourScalesColEnd : table.Row.First().Col.Length - 1);

            if (endRow < lastRow)
            {
                lastRow = endRow;
            }

            if (endColumn - 1 < lastColumn)
            {
                lastColumn = endColumn - 1;
            }

            // Per-column scales start from firstRow but run to endRow, walking their own columns
            // from startColumn. The table-level end settings do not limit them.
            ApplyColumnColourScales(worksheet, table, startColumn, firstRow, endRow);

            if (table.RepSettings?.Any() == true)
            {
                ApplyRepColours(worksheet, table, firstRow, firstColumn, lastRow, lastColumn);
            }

            // A table-wide scale is applied only when specified and not None, over the clamped
            // rectangle.
            if (table.ColourScalesSpecified && table.ColourScales != ColourScales.None)
            {
                ApplyColourScales(worksheet, table.ColourScales, firstRow, firstColumn, lastRow, lastColumn);
            }
        }
        /// <summary>
        /// Hands the clamped rectangle and the table's RepSettings to
        /// CellsPainterHelper.ColorRepCells.
        /// </summary>
        private void ApplyRepColours(Worksheet worksheet, GroupTable table, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            var painter = new CellsPainterHelper(worksheet);
            painter.ColorRepCells
                (firstRow, firstColumn, lastRow, lastColumn, table.RepSettings);
        }

        /// <summary>
        /// Walks the header columns and applies each header's own colour scale over its column
        /// span, which is widened by extra rep columns in horizontal orientation.
        /// </summary>
        private void ApplyColumnColourScales(Worksheet worksheet, GroupTable table
            , int startColumn, int firstRow, int lastRow)
        {
            if (table.Header == null)
            {
                return;
            }

            var column = startColumn;

            for (var columnIndex = 0; columnIndex < table.Header.Col.Length; columnIndex++)
            {
                var headerCell = table.Header.Col[columnIndex];

                // Max skips null values, so rows without reps are ignored, and if every row lacks
                // reps the result falls back to 0. Example: reps of lengths 1 and 3 give 2 extra
                // columns, so the column spans 3.
                var maxExtraReps = table.Row.Select(row => row.Col[columnIndex].Rep).Max(reps => reps?.Length - 1);

                var extraReps = maxExtraReps ?? 0;
                var extraColumns = table.RepOrientation == RepOrientation.Horizontal ? extraReps : 0;

                if (headerCell.ColourScalesSpecified && headerCell.ColourScales != ColourScales.None)
                {
                    ApplyColourScales(worksheet, headerCell.ColourScales, firstRow, column, lastRow, column + extraColumns);
                }

                column += extraColumns + 1;
            }
        }

        /// <summary>
        /// Builds a painter for the worksheet and colours the rectangle with the given scale
        /// through CellsPainterHelper.ColorCells.
        /// </summary>
        private void ApplyColourScales(Worksheet worksheet, ColourScales colourScales, int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            var painter = new CellsPainterHelper(worksheet);

            painter.ColorCells(firstRow, firstColumn, lastRow, lastColumn, colourScales);
        }
    }
}
