/*
 * Renders a grouped report table into a Word document through an Aspose.Words DocumentBuilder.
 * CreateNode drives the work: it builds per-column border flags and image renderers, writes an
 * optional header row, then writes one row per data row. Each data cell holds either a single
 * value or a nested table of repeated values laid out horizontally or vertically. Cells that merge
 * left are skipped and covered by blank merged cells appended after the cell they join. Font
 * settings go onto the shared builder and carry into later writes unless the next format call
 * resets them, while images and shapes are placed with separate builders or appended nodes.
 */
using System;
using System.Drawing;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Tables;
using NormeRex.Data.Xml;
using AutoFitBehavior = Aspose.Words.Tables.AutoFitBehavior;
using LineStyle = Aspose.Words.LineStyle;
using Table = Aspose.Words.Tables.Table;

namespace ReportExport
{
    /// <summary>
    /// Writes one GroupTable element as a Word table; the fields below are rebuilt on every
    /// CreateNode call and describe only the element being written.
    /// </summary>
    internal class GroupTableWriter : ElementRenderer
    {
        /// <summary>
        /// Minimum height in points for every data row and inner repeat row; HeightRule.AtLeast is
        /// used with it, so taller content still makes the row grow.
        /// </summary>
        private const double DefaultRowHeight = 15;

        /// <summary>
        /// Per-column flags for thick left and right borders, indexed by report column number, so
        /// each column index passed to SetRightAndLeftBorders must be within its length.
        /// </summary>
        private CellBorderState[] _groupColDetails;
        /// <summary>
        /// Both renderers are built around the current element in CreateNode and produce the small
        /// PNG images placed in cells, so they must exist before any row is written.
        /// </summary>
        private HeatmapRenderer _heatMapRender;
        private ThumbPlotRenderer _thumbPlotRender;

        public GroupTableWriter(WatermarkSettingsBase qReports, Document qDoc, bool designerRequired)
            : base(qReports, qDoc, designerRequired)
        {
        }

        /// <summary>
        /// Builds the whole table with the shared builder and returns the outer table node. Order
        /// matters: the border flags and renderers are set before the header and rows, because cell
        /// formatting and figure drawing read them. Widths are written after AutoFit, so they are
        /// the last sizing applied before EndTable.
        /// </summary>
        protected override Node CreateNode(DocumentBuilder word, BaseReportElement dataElement)
        {
            var reportElement = (GroupTable)dataElement;

            // Row data is validated before anything is written to the document.
            ReportHelpers.ValidateGroupTableRows(reportElement);

            _heatMapRender = new HeatmapRenderer(reportElement, false);
            _thumbPlotRender = new ThumbPlotRenderer(reportElement, false);

            _groupColDetails = ReportHelpers.BuildColumnBorders(reportElement);

            // From here until EndTable the builder adds cells to this table, and every helper
            // below writes through the same builder.
            var table = word.StartTable();

            // Start heading format
            if (reportElement.Header != null)
            {
                // The header row is written when DisplayHeaderRow is unspecified or true; only an
                // explicit false hides it.
                if (!reportElement.Header.DisplayHeaderRowSpecified || reportElement.Header.DisplayHeaderRow)
                    BuildHeader(reportElement, word);
            }

            // Rows...
            for (var row = 0; row < reportElement.Row.Count(); row++)
                BuildRow(reportElement, row, word);

            // AutoFitColumns takes precedence over an AutoFit mode; with neither, the table keeps
            // the builder's default sizing.
            if (reportElement.AutoFitColumns)
                table.AutoFit(AutoFitBehavior.AutoFitToContents);
            else if (reportElement.AutoFitSpecified) ApplyAutoFit(reportElement, table);
            // Header text
            if (reportElement.Header != null)
            {
                // Only adjusts column widths, and only when AutoFit is specified.
                FormatHeaderAndAppend(table, reportElement);
            }

            // End Heading Format
            var retTable = word.EndTable();

            return table;
        }

        /// <summary>
        /// Writes the single header row, either as one title cell stretched across the table or as
        /// one cell per header column. HeadingFormat marks it as a Word heading row, which repeats
        /// at the top of each page the table spans; BuildRow turns the flag off again.
        /// </summary>
        private void BuildHeader(GroupTable qReportElement, DocumentBuilder word)
        {
            if (qReportElement.Header.RowHeightSpecified)
            {
                word.RowFormat.Height = qReportElement.Header.RowHeight;
                word.RowFormat.HeightRule = HeightRule.AtLeast;
            }

            // Clears border formatting left on the builder's row format by earlier output before
            // the header cells are added.
            word.RowFormat.Borders.ClearFormatting();
            word.RowFormat.HeadingFormat = true;
            if (!string.IsNullOrEmpty(qReportElement.Header.TitleHeader))
            {
                // Title mode: one bold, centred cell holding TitleHeader, followed by as many
                // merged blank cells as ComputeTotalColumns returns.
                var currentCell = word.InsertCell();

                currentCell.CellFormat.ClearFormatting();
                SetTableCellFormatBorders(qReportElement, currentCell);

                SetCellAlignment(currentCell);
                word.Font.Bold = true;
                ReportWriter.WriteText(word, qReportElement.Header.TitleHeader);

                var totalCols = ReportHelpers.ComputeTotalColumns(qReportElement);
                // InsertBlankTableCells returns the last merged cell, so the thick right border
                // falls on the table's right edge. When no cells were merged, it falls on the
                // title cell itself.
                var emptyCell = InsertBlankTableCells(currentCell, totalCols, word);
                if (qReportElement.DisplayTableBorderWord)
                    emptyCell.CellFormat.Borders.Right.LineStyle = LineStyle.Thick;
            }
            else
            {
                // Column mode: one bold cell per header column, using that column's header
                // alignment and borders; a null value is written as an empty string.
                for (var col = 0; col < qReportElement.Header.Col.Count(); col++)
                {
                    var currentCell = word.InsertCell();
                    currentCell.CellFormat.ClearFormatting();
                    SetTableCellFormatBorders(qReportElement, currentCell, col);
                    SetCellAlignment(qReportElement, currentCell, col);
                    var vHeaderCol = qReportElement.Header.Col[col].Value ?? string.Empty;
                    word.Font.Bold = true;
                    ReportWriter.WriteText(word, vHeaderCol);
                }
            }

            var dumRow = word.EndRow();
        }

        /// <summary>
        /// Writes one data row. A cell whose MergeLeft is set is skipped, because the cell to its
        /// left has already appended merged blank cells for it. Any other cell is filled as a plain
        /// value when it has no Rep list, and as a nested table of repeats otherwise.
        /// </summary>
        private void BuildRow(GroupTable qReportElement, int rowNum, DocumentBuilder word)
        {
            // Data rows must not repeat as heading rows, so the flag set by BuildHeader is turned
            // off.
            word.RowFormat.HeadingFormat = false;

            var currentRow = qReportElement.Row[rowNum];

            for (var col = 0; col < currentRow.Col.Count(); col++)
            {
                var tableCell = currentRow.Col[col];
                if (qReportElement.Row[rowNum].Col[col].MergeLeftSpecified &&
                    qReportElement.Row[rowNum].Col[col].MergeLeft)
                    continue;

                var currentCell = word.InsertCell();
                // Clears the format the builder copied into the new cell before this cell's own
                // format is applied.
                currentCell.CellFormat.ClearFormatting();
                // The height is set on the whole row through the cell, so every cell of the row
                // sets the same minimum.
                currentCell.ParentRow.RowFormat.Height = DefaultRowHeight;
                currentCell.ParentRow.RowFormat.HeightRule = HeightRule.AtLeast;

                if (tableCell.Rep == null)
                    AppendDataToGroupTableStandardRow(currentCell, qReportElement, rowNum, col, word);
                else
                    AppendDataToGroupTableMultiRow(currentCell, qReportElement, rowNum, col, word);
            }

            var dumRow = word.EndRow();
        }

        /// <summary>
        /// Formats and fills a single-value cell, then appends the blank cells that absorb the
        /// columns merged into it, and finally applies the group line separator. Formatting runs
        /// before the content so the builder's font settings apply to the text written.
        /// </summary>
        private void AppendDataToGroupTableStandardRow(Cell currentCell, GroupTable qReportElement, int rowNum, int col,
            DocumentBuilder word)
        {
            SetTableCellFormat(currentCell, qReportElement, rowNum, col, word,
                qReportElement.Row[rowNum].Col[col].Strikethrough);
            SetTableBordersBasedOnXmlSetting(currentCell, qReportElement, rowNum, col);

            var tableCell = qReportElement.Row[rowNum].Col[col];
            AppendDataToTableStandardMerge(tableCell,
                ReportHelpers.IsColumnTextFormatted(qReportElement, col, -1, -1), word, currentCell);

            // The count of following columns to merge comes from ReportHelpers; 0 leaves the cell
            // unmerged, because InsertBlankTableCells returns early below 1.
            var requiredColNum = ReportHelpers.CountMergedColumns(qReportElement, qReportElement.Row[rowNum], col);

            var mergedCell = InsertBlankTableCells(currentCell, requiredColNum, word);
            SetCellGroupLineSeparator(qReportElement, currentCell, rowNum);
        }

        /// <summary>
        /// Fills a cell with a nested table of its Rep entries. Horizontal orientation puts all
        /// repeats in one inner row, padded to the column's largest repeat count. Vertical
        /// orientation ends an inner row after each repeat.
        /// </summary>
        private void AppendDataToGroupTableMultiRow(Cell currentCell, GroupTable qReportElement, int rowNum, int col,
            DocumentBuilder word)
        {
            var gSepLength = ReportHelpers.MaxRepCount(qReportElement, col);

            // Each inner cell gets an equal share of the width: with at most 4 repeats in this
            // column, 100 / 4 gives 25 percent. The share is set on the builder's cell format, so
            // it applies to the inner cells inserted next. It is skipped only when a header
            // exists, AutoFit is specified and the column has a Word width.
            var scaledWidthPercentage = 100d / gSepLength;
            if (qReportElement.Header == null || !qReportElement.AutoFitSpecified ||
                !qReportElement.Header.Col[col].ColumnWidthWordSpecified)
                word.CellFormat.PreferredWidth = PreferredWidth.FromPercent(scaledWidthPercentage);

            SetTableCellFormat(currentCell, qReportElement, rowNum, col, word);
            SetTableBordersBasedOnXmlSetting(currentCell, qReportElement, rowNum, col);

            // The builder is inside the outer cell, so StartTable here opens a table nested in
            // that cell.
            var innerTable = word.StartTable();

            var thisCell = qReportElement.Row[rowNum].Col[col];

            // Counted before the repeats are written and used after the nested table closes, to
            // merge the outer columns this cell spans.
            var aRepLength = ReportHelpers.CountMergedColumns(qReportElement,
                qReportElement.Row[rowNum],
                col);

            for (var repRows = 0; repRows < thisCell.Rep.Count(); repRows++)
                AppendTableCellRepInTableCell(currentCell, qReportElement, rowNum, col, repRows, word);

            // Pads short horizontal rows with empty cells so every row of this column shows the
            // same number of slots. For example, a cell with 3 repeats in a column whose maximum
            // is 4 gets 1 blank cell at 25 percent.
            if (qReportElement.RepOrientation == RepOrientation.Horizontal)
                for (int idx = gSepLength - thisCell.Rep.Count(), blankCell = 0; blankCell < idx; blankCell++)
                {
                    var current1Cell = word.InsertCell();

                    SetTableCellFormat(current1Cell, qReportElement, rowNum, col, word);
                    word.CellFormat.PreferredWidth = PreferredWidth.FromPercent(scaledWidthPercentage);
                    word.Write(string.Empty);
                }

            // Zeroed only after the repeats are written: AppendTableCellRepInTableCell copies the
            // outer cell's padding into each inner cell, so the inner cells keep it while the
            // nested table fills the outer cell's whole area.
            currentCell.CellFormat.BottomPadding = 0;
            currentCell.CellFormat.RightPadding = 0;
            currentCell.CellFormat.LeftPadding = 0;
            currentCell.CellFormat.TopPadding = 0;

            // The nested table gets no borders of its own, and AutoFitToWindow stretches it across
            // the outer cell.
            innerTable.ClearBorders();
            var dumTableInner = word.EndTable();
            innerTable.AutoFit(AutoFitBehavior.AutoFitToWindow);

            // Merge empty cells...
            var mergedCell = InsertBlankTableCells(currentCell, aRepLength, word);

            SetCellGroupLineSeparator(qReportElement, currentCell, rowNum);
        }


        /// <summary>
        /// Gives a cell thick top and bottom borders when its row contains a merge-left cell and
        /// table borders are shown.
        /// </summary>
        private void SetCellGroupLineSeparator(GroupTable qReportElement, Cell currentCell, int rowNum)
        {
            if (!ReportHelpers.RowHasMergeLeft(qReportElement, rowNum)) return;


            if (!qReportElement.DisplayTableBorderWord) return;
            currentCell.CellFormat.Borders.Top.LineStyle = LineStyle.Thick;
            currentCell.CellFormat.Borders.Bottom.LineStyle = LineStyle.Thick;
        }

        /// <summary>
        /// Writes one repeat as a cell of the nested table, with the outer cell's padding and the
        /// default minimum row height. Content is chosen in this order: heatmap, then thumb plot,
        /// then XY data, then stock icon followed by text, then text alone.
        /// </summary>
        private void AppendTableCellRepInTableCell(Cell aParentRowCell,
            GroupTable qReportElement,
            int rowNum,
            int col,
            int repNum,
            DocumentBuilder word
        )
        {
            var currentCell = word.InsertCell();
            currentCell.CellFormat.BottomPadding = aParentRowCell.CellFormat.BottomPadding;
            currentCell.CellFormat.RightPadding = aParentRowCell.CellFormat.RightPadding;
            currentCell.CellFormat.LeftPadding = aParentRowCell.CellFormat.LeftPadding;
            currentCell.CellFormat.TopPadding = aParentRowCell.CellFormat.TopPadding;


            currentCell.ParentRow.RowFormat.Height = DefaultRowHeight;
            currentCell.ParentRow.RowFormat.HeightRule = HeightRule.AtLeast;


            var srcCell = qReportElement.Row[rowNum].Col[col];

            // The repeat's colours are swapped into the source cell only for the
            // SetTableCellFormat call, which reads the cell's colours. The originals are put back
            // straight after, so later repeats and rows see the data unchanged. A null repeat
            // colour keeps the cell's own colour.
            var origBackColour = srcCell.BackColour;
            var origForeColour = srcCell.ForeColour;
            if (srcCell.Rep[repNum].BackColour != null) srcCell.BackColour = srcCell.Rep[repNum].BackColour;

            if (srcCell.Rep[repNum].ForeColour != null) srcCell.ForeColour = srcCell.Rep[repNum].ForeColour;

            SetTableCellFormat(currentCell, qReportElement, rowNum, col, word, srcCell.Rep[repNum].Strikethrough);

            srcCell.BackColour = origBackColour;
            srcCell.ForeColour = origForeColour;

            // Determine if Heatmap present...
            if (srcCell.Rep[repNum].Heatmap != null)
                DisplayOnlyFigure(srcCell.Rep[repNum].Heatmap, currentCell);
            else if (srcCell.Rep[repNum].ThumbPlot != null)
                DisplayOnlyFigure(srcCell.Rep[repNum].ThumbPlot, currentCell);
            else if (srcCell.Rep[repNum].XYData != null)
                DisplayXyData(srcCell.Rep[repNum].XYData, word);
            else if (srcCell.Rep[repNum].StockImageIconSpecified)
            {
                // The icon is placed first and the text written after it. Only the first Text
                // entry is used, and a missing repeat or missing text prints as empty.
                DisplayOnlyStockImage(srcCell.Rep[repNum].StockImageIcon, currentCell);

                PrintCellText(srcCell.Rep[repNum]?.Text?[0] ?? string.Empty,
                    ReportHelpers.IsColumnTextFormatted(qReportElement, col, rowNum, repNum), word);
            }
            else
            {
                PrintCellText(srcCell.Rep[repNum]?.Text?[0] ?? string.Empty,
                    ReportHelpers.IsColumnTextFormatted(qReportElement, col, rowNum, repNum), word);
            }

            // Vertical layout closes an inner row after each repeat, stacking the repeats;
            // horizontal layout leaves them side by side in one row.
            if (qReportElement.RepOrientation == RepOrientation.Vertical)
            {
                var dum1 = word.EndRow();
            }
        }

        /// <summary>
        /// Writes XY chunks as one run of text separated by spaces, with a line break after every
        /// RepMatrixColumns chunks when that value is specified and positive. For example, with 3
        /// columns and 7 chunks, breaks follow chunks 3 and 6 and nothing follows chunk 7. Flagged
        /// chunks are struck through, but a separator never is. The last chunk's strikethrough
        /// stays on the builder until SetTableCellFormat resets it.
        /// </summary>
        private void DisplayXyData(XYData xyData, DocumentBuilder word)
        {
            var columns = xyData.RepMatrixColumnsSpecified && xyData.RepMatrixColumns > 0;

            for (var idx = 0; idx < xyData.Chunk.Count(); idx++)
            {
                var newVar = columns && (idx + 1) % xyData.RepMatrixColumns == 0
                    ? Environment.NewLine
                    : " ";
                var breakChar = newVar;
                var chunk = xyData.Chunk[idx];
                word.Font.StrikeThrough = chunk.IsFlaggedSpecified && chunk.IsFlagged;
                // Only the first Text entry of a chunk is written.
                word.Write(chunk.Text.First());
                if (idx < xyData.Chunk.Count() - 1)
                {
                    word.Font.StrikeThrough = false;
                    word.Write(breakChar);
                }
            }
        }

        /// <summary>
        /// Marks the given cell as the start of a horizontal merge and appends requiredCols blank
        /// cells that continue it, so the cell spans requiredCols + 1 columns. Returns the last
        /// cell added, or the given cell when requiredCols is below 1. Each new cell's format is
        /// cleared before its merge flag is set, so the flag is not wiped.
        /// </summary>
        private Cell InsertBlankTableCells(Cell aCurrentCell, int requiredCols, DocumentBuilder word)
        {
            if (requiredCols < 1) return aCurrentCell;

            aCurrentCell.CellFormat.HorizontalMerge = CellMerge.First;
            var firstMergedCell = aCurrentCell;
            for (var blank = 0; blank < requiredCols; blank++)
            {
                var newCell = word.InsertCell();
                newCell.CellFormat.ClearFormatting();
                newCell.CellFormat.HorizontalMerge = CellMerge.Previous;
                firstMergedCell = newCell;
            }

            return firstMergedCell;
        }

        /// <summary>
        /// Writes shading, alignment and wrapping onto the cell itself, and font settings onto the
        /// builder, where they affect the text written next. Row colours are applied first and cell
        /// colours after, so a cell colour wins. A row with a background and a cell with none shows
        /// the row's background.
        /// </summary>
        private void SetTableCellFormat(Cell qCell, GroupTable qReportElement, int aRow, int aCol, DocumentBuilder aWord,
            bool Strikethrough = false)
        {
            aWord.Font.Color = Color.Black; // reset as could have been shaded by WHERE etc.
            aWord.Font.StrikeThrough = Strikethrough;


            var ourRow = qReportElement.Row[aRow];
            var ourCell = qReportElement.Row[aRow].Col[aCol];

            if (ourRow.BackColour != null) qCell.CellFormat.Shading.BackgroundPatternColor = ReportHelpers.ParseColor(ourRow.BackColour);

            if (ourRow.ForeColour != null) aWord.Font.Color = ReportHelpers.ParseColor(ourRow.ForeColour);


            qCell.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            qCell.CellFormat.WrapText = ourCell.WrapText;

            // An empty or null font name falls back to the report-wide font.
            aWord.Font.Name = !string.IsNullOrEmpty(ourCell.FontName) ? ourCell.FontName : ReportProperties.EffectiveFontName;
            aWord.Font.Underline = ourCell.Underline ? Underline.Single : Underline.None;
            aWord.Bold = ourCell.BoldSpecified && ourCell.Bold;

            if (ourCell.BackColour != null) qCell.CellFormat.Shading.BackgroundPatternColor = ReportHelpers.ParseColor(ourCell.BackColour);

            if (ourCell.ForeColour != null) aWord.Font.Color = ReportHelpers.ParseColor(ourCell.ForeColour);


            // Alignment falls back from the cell's own value, to the header column's body
            // alignment, to left when the table has no header.
            if (ourCell.AlignmentSpecified)
                qCell.FirstParagraph.ParagraphFormat.Alignment = ConvertAlignmentCell(ourCell.Alignment);
            else
                qCell.FirstParagraph.ParagraphFormat.Alignment = qReportElement.Header != null
                    ? ConvertAlignmentCell(qReportElement.Header.Col[aCol].AlignmentBody)
                    : ParagraphAlignment.Left;
        }

        /// <summary>
        /// Title header cell: centred, top aligned and wrapping.
        /// </summary>
        private void SetCellAlignment(Cell qCell)
        {
            qCell.FirstParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Center;
            qCell.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            qCell.CellFormat.WrapText = true;
        }

        /// <summary>
        /// Header column cell with the column's header alignment. Rotate90 turns the text downward,
        /// anchors it to the bottom, centres it and stops wrapping, overriding the values set just
        /// before.
        /// </summary>
        private void SetCellAlignment(GroupTable qReportElement, Cell qCell, int aCol)
        {
            var ourCell = qReportElement.Header.Col[aCol];
            qCell.FirstParagraph.ParagraphFormat.Alignment = ConvertAlignmentCell(ourCell.AlignmentHeader);
            qCell.CellFormat.VerticalAlignment = CellVerticalAlignment.Top;
            qCell.CellFormat.WrapText = true;
            if (ourCell.Rotate90)
            {
                qCell.CellFormat.Orientation = TextOrientation.Downward;
                qCell.CellFormat.VerticalAlignment = CellVerticalAlignment.Bottom;
                qCell.FirstParagraph.ParagraphFormat.Alignment = ParagraphAlignment.Center;
                qCell.CellFormat.WrapText = false;
            }
        }

        /// <summary>
        /// Applies thick outer borders to a data cell when table borders are shown. The first row
        /// gets a thick top only when no header row is shown above it, and the last row always gets
        /// a thick bottom.
        /// </summary>
        private void SetTableBordersBasedOnXmlSetting(Cell qCell,
            GroupTable qReportElement,
            int aCurrentRow,
            int aCurrentCol
        )
        {
            if (!qReportElement.DisplayTableBorderWord) return;
            if (aCurrentRow == 0)
            {
                if (qReportElement.Header == null)
                {
                    qCell.CellFormat.Borders.Top.LineStyle = LineStyle.Thick;
                }
                else if (qReportElement.Header.DisplayHeaderRowSpecified &&
                         qReportElement.Header.DisplayHeaderRow == false)
                {
                    qCell.CellFormat.Borders.Top.LineStyle = LineStyle.Thick;
                }
            }

            if (aCurrentRow == qReportElement.Row.Count() - 1)
                qCell.CellFormat.Borders.Bottom.LineStyle = LineStyle.Thick;


            // With vertical repeats, a specified group separator style replaces the bottom border
            // of every row except the last, which keeps its thick bottom edge.
            if (qReportElement.GroupSeparatorStyleSpecified)
                if (qReportElement.RepOrientation == RepOrientation.Vertical)
                    if (aCurrentRow != qReportElement.Row.Count() - 1)
                        qCell.CellFormat.Borders.Bottom.LineStyle =
                            ConvertLineStyleToWord(qReportElement.GroupSeparatorStyle);

            SetRightAndLeftBorders(qCell, aCurrentCol);
        }

        /// <summary>
        /// All four sides are thick for the title header cell, which spans the whole row.
        /// </summary>
        private void SetTableCellFormatBorders(GroupTable qReportElement, Cell qCell)
        {
            if (!qReportElement.DisplayTableBorderWord) return;
            qCell.CellFormat.Borders.Top.LineStyle = LineStyle.Thick;
            qCell.CellFormat.Borders.Bottom.LineStyle = LineStyle.Thick;
            qCell.CellFormat.Borders.Right.LineStyle = LineStyle.Thick;
            qCell.CellFormat.Borders.Left.LineStyle = LineStyle.Thick;
        }

        /// <summary>
        /// Header column cells get thick top and bottom borders, with left and right following the
        /// per-column border flags.
        /// </summary>
        private void SetTableCellFormatBorders(GroupTable qReportElement, Cell qCell, int aCol)
        {
            if (!qReportElement.DisplayTableBorderWord) return;
            qCell.CellFormat.Borders.Top.LineStyle = LineStyle.Thick;
            qCell.CellFormat.Borders.Bottom.LineStyle = LineStyle.Thick;
            SetRightAndLeftBorders(qCell, aCol);
        }

        private void SetRightAndLeftBorders(Cell aCell, int aCol)
        {
            if (_groupColDetails[aCol].LeftBorderPresence)
                aCell.CellFormat.Borders.Left.LineStyle = LineStyle.Thick;
            if (_groupColDetails[aCol].RightBorderPresence)
                aCell.CellFormat.Borders.Right.LineStyle = LineStyle.Thick;
        }

        /// <summary>
        /// Fills a single-value cell by fixed precedence: shape icon settings (drawn with
        /// forceTick, then the text preceded by a space), stock icon with optional text, plain
        /// text, shape, repeat figure, thumb plot, XY data, stock image, and finally empty text.
        /// Text on the cell wins over every later option.
        /// </summary>
        private void AppendDataToTableStandardMerge(TableCell tableCell, bool isTextFormatted, DocumentBuilder word,
            Cell currentCell)
        {
            if (ShapeIconExtensions.HasShapeIconSettings(tableCell))
            {
                DrawShapeInTableCell(tableCell, currentCell, true);

                if (tableCell.Text != null) PrintCellText(" " + tableCell.Text[0], isTextFormatted, word);
            }
            else if (tableCell.StockImageIconSpecified)
            {
                DisplayOnlyStockImage(tableCell.StockImageIcon, currentCell);
                if (tableCell.Text != null) PrintCellText(tableCell.Text[0], isTextFormatted, word);
            }
            else if (tableCell.Text != null)
            {
                PrintCellText(tableCell.Text[0], isTextFormatted, word);
            }
            else if (tableCell.Shape != null)
            {
                DrawShapeInTableCell(tableCell, currentCell);
            }
            else if (tableCell.Rep?.ElementAtOrDefault(0)?.ThumbPlot != null)
            {
                DisplayOnlyFigure(tableCell.Rep[0].Heatmap, currentCell);
            }
            else if (tableCell.ThumbPlot != null)
            {
                DisplayOnlyFigure(tableCell.ThumbPlot, currentCell);
            }
            else if (tableCell.XYData != null)
            {
                DisplayXyData(tableCell.XYData, word);
            }
            else if (tableCell.StockImage != null)
            {
                DisplayOnlyStockImage(tableCell.StockImage.Type, currentCell);
            }
            else
            {
                PrintCellText(string.Empty, isTextFormatted, word);
            }
        }

        /// <summary>
        /// Text not already formatted goes through TemplateTextResolver.TranslateExpression before
        /// writing; formatted text is written as given. Bold is switched off afterwards so it does
        /// not carry into the next text.
        /// </summary>
        private void PrintCellText(string textToPrint, bool isTextFormatted, DocumentBuilder word)
        {
            var docBuilder = word;
            var textOutcome = isTextFormatted ? textToPrint : TemplateTextResolver.TranslateExpression(textToPrint);
            ReportWriter.WriteText(docBuilder, textOutcome);
            word.Bold = false;
        }

        /// <summary>
        /// Builds an inline shape from the cell's icon settings and appends it to the cell's first
        /// paragraph. Its size is the configured size less 6 points on each axis, so 20 by 16
        /// becomes 14 by 10. A tick-cross box becomes a fixed 12 by 3 rectangle outlined in its
        /// fill colour. The icon's top and left offsets become the cell's padding.
        /// </summary>
        private void DrawShapeInTableCell(TableCell xmlCell, Cell aCell, bool forceTick = false)
        {
            var wordShape = ShapeIconExtensions.GetShapeIconType(xmlCell, forceTick);

            var shape = ConvertShapeIconTypeToWord(wordShape);

            var cellShape = new Shape(aCell.Document, shape)
            {
                FillColor = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(xmlCell, forceTick)),
                StrokeColor = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeLineColour(xmlCell, forceTick))
            };
            cellShape.Width = ShapeIconExtensions.GetShapeIconWidth(xmlCell, forceTick) - 6;
            cellShape.Height = ShapeIconExtensions.GetShapeIconHeight(xmlCell, forceTick) - 6;
            cellShape.WrapType = WrapType.Inline;
            cellShape.HorizontalAlignment = HorizontalAlignment.Left;
            cellShape.VerticalAlignment = VerticalAlignment.Center;

            if (wordShape == ShapeIconType.TickCrossBox)
            {
                cellShape.StrokeColor = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(xmlCell, forceTick));
                cellShape.Width = 12;
                cellShape.Height = 3;
                cellShape.RelativeHorizontalPosition = RelativeHorizontalPosition.Character;
                cellShape.RelativeVerticalPosition = RelativeVerticalPosition.Paragraph;
                cellShape.AnchorLocked = true;
            }

            aCell.CellFormat.TopPadding = ShapeIconExtensions.GetShapeIconTop(xmlCell, forceTick);
            aCell.CellFormat.LeftPadding = ShapeIconExtensions.GetShapeIconLeft(xmlCell, forceTick);
            var dumShape = aCell.FirstParagraph.AppendChild(cellShape);
        }

        private void DisplayOnlyStockImage(StockImageType stockImageType, Cell currentCell)
        {
            // A separate builder places the image, so the shared builder keeps its position in the
            // table; the image is disposed in finally even if insertion throws.
            var docBuilder = new DocumentBuilder((Document)currentCell.Document);

            docBuilder.MoveTo(currentCell.FirstParagraph);
            var stockImage = StockImageLoader.OpenStockImage(stockImageType);
            try
            {
                var shape = docBuilder.InsertImage(stockImage);
            }
            finally
            {
                stockImage?.Dispose();
            }
        }

        private void DisplayOnlyFigure(ThumbPlot thumbPlot, Cell currentCell)
        {
            var docBuilder = new DocumentBuilder((Document)currentCell.Document);

            docBuilder.MoveTo(currentCell.FirstParagraph);

            // The renderer returns a small PNG in a stream, which is converted, inserted and then
            // disposed in the finally block.
            var memoryStreamPngFile = _thumbPlotRender.GetSmallSizePng(thumbPlot);

            try
            {
                var shape = docBuilder.InsertImage(ReportImageLoader.ConvertToPng(memoryStreamPngFile));
            }
            finally
            {
                memoryStreamPngFile?.Dispose();
            }
        }

        private void DisplayOnlyFigure(Heatmap heatmap, Cell cell)
        {
            var docBuilder = new DocumentBuilder((Document)cell.Document);

            docBuilder.MoveTo(cell.FirstParagraph);

            // Works like the thumb plot overload, but takes its image from the heatmap renderer.
            var memoryStreamPngFile = _heatMapRender.GetSmallSizePng(heatmap);

            try
            {
                var shape = docBuilder.InsertImage(ReportImageLoader.ConvertToPng(memoryStreamPngFile));
            }
            finally
            {
                memoryStreamPngFile?.Dispose();
            }
        }

        private void ApplyAutoFit(GroupTable qReportElement, Table dataTable)
        {
            var autoFitBehaviour = ConvertAutoFitBehavior(qReportElement.AutoFit);
            dataTable.AutoFit(autoFitBehaviour);
        }

        /// <summary>
        /// Applies header column widths once all rows exist. In FixedColumnWidths mode, every row's
        /// cell at each header column index gets the fixed width. In any other mode, only the first
        /// row's cells get a preferred width in points. Columns without a Word width are left
        /// alone.
        /// </summary>
        private void FormatHeaderAndAppend(Table dataTable, GroupTable qReportElement)
        {
            if (qReportElement.AutoFitSpecified)
            {
                if (qReportElement.AutoFit == NormeRex.Data.Xml.AutoFitBehavior.FixedColumnWidths)
                {
                    for (var row = 0; row < dataTable.Rows.Count; row++)
                        for (var col = 0; col < qReportElement.Header.Col.Count(); col++)
                            if (qReportElement.Header.Col[col].ColumnWidthWordSpecified)
                                dataTable.Rows[row].Cells[col].CellFormat.Width =
                                    qReportElement.Header.Col[col].ColumnWidthWord;
                }
                else
                {
                    for (var col = 0; col < qReportElement.Header.Col.Count(); col++)
                        if (qReportElement.Header.Col[col].ColumnWidthWordSpecified)
                            dataTable.FirstRow.Cells[col].CellFormat.PreferredWidth =
                                PreferredWidth.FromPoints(qReportElement.Header.Col[col].ColumnWidthWord);
                }
            }
        }

        /// <summary>
        /// Ellipse and TickCrossBox map explicitly; any other icon type is matched to ShapeType by
        /// name, and a name with no match falls back to an ellipse.
        /// </summary>
        private ShapeType ConvertShapeIconTypeToWord(ShapeIconType caseNumber)
        {
            switch (caseNumber)
            {
                case ShapeIconType.Ellipse:
                    return ShapeType.Ellipse;
                case ShapeIconType.TickCrossBox:
                    return ShapeType.Rectangle;

                default:
                    try
                    {
                        return (ShapeType)Enum.Parse(typeof(ShapeType), caseNumber.ToString());
                    }
                    catch
                    {
                        return ShapeType.Ellipse;
                    }
            }
        }

        /// <summary>
        /// Any alignment other than left, centre or right becomes left.
        /// </summary>
        private ParagraphAlignment ConvertAlignmentCell(Alignment qMdCAlign)
        {
            switch (qMdCAlign)
            {
                case Alignment.Left:
                    return ParagraphAlignment.Left;
                case Alignment.Centre:
                    return ParagraphAlignment.Center;
                case Alignment.Right:
                    return ParagraphAlignment.Right;
                default:
                    return ParagraphAlignment.Left;
            }
        }

        /// <summary>
        /// Matches by name, so each report value needs a same-named Aspose member, or Enum.Parse
        /// throws ArgumentException.
        /// </summary>
        private AutoFitBehavior ConvertAutoFitBehavior(NormeRex.Data.Xml.AutoFitBehavior autoFit)
        {
            return (AutoFitBehavior)Enum.Parse(typeof(AutoFitBehavior), autoFit.ToString());
        }

        /// <summary>
        /// Single maps to a thick line, as does any style not listed.
        /// </summary>
        private LineStyle ConvertLineStyleToWord(NormeRex.Data.Xml.LineStyle lineStyle)
        {
            switch (lineStyle)
            {
                case NormeRex.Data.Xml.LineStyle.None:
                    return LineStyle.None;
                case NormeRex.Data.Xml.LineStyle.Dotted:
                    return LineStyle.Dot;
                case NormeRex.Data.Xml.LineStyle.Single:
                    return LineStyle.Thick;
                default:
                    return LineStyle.Thick;
            }
        }
    }
}
