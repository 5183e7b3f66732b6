/*
 * Writes report table cells into Aspose.Cells worksheets and styles them. WriteTableCell is the
 * entry point for content. It picks text, a drawn shape, or text combined with a shape icon, and
 * WriteCellValue turns parsed numbers into typed values with a custom number format. The style and
 * border methods each read the cell's current Style, change it, and write it back with SetStyle,
 * so they can be layered on one cell in any order. The column-geometry helpers use per-column rep
 * counts and SheetLayoutState's column cursor to map logical table columns to sheet columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Aspose.Cells;
using Aspose.Cells.Drawing;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion;

namespace ReportExport
{
    static class CellFormatHelper
    {
        /// <summary>
        /// Default line style passed to SetBorderLine by every table and cell border method here.
        /// </summary>
        internal const Aspose.Cells.CellBorderType ThinBorderStyle = Aspose.Cells.CellBorderType.Thin;
        internal const Aspose.Cells.CellBorderType ThickBorderStyle = Aspose.Cells.CellBorderType.Dotted;

        /// <summary>
        /// A null cellText leaves the cell untouched, while an empty string is written. When
        /// isNumeric is true the text is stored as-is through SetTextValue with no parsing.
        /// Otherwise it is parsed with TryParseDouble and dispatched on the result's ValueType.
        /// </summary>
        internal static void WriteCellValue(Aspose.Cells.Cell cell, string cellText, bool isNumeric)
        {
            if (cellText == null)
            {
                return;
            }

            if (isNumeric)
            {
                ReportWorkbookHelpers.SetTextValue(cell, cellText);
                return;
            }


            FormattedNumber rsv = ReportHelpers.TryParseDouble(cellText);

            switch (rsv.ValueType)
            {
                // Info and Error results are stored as numbers, and the parsed value's own format
                // string becomes the cell's custom number format.
                case LogLevel.Info:
                case LogLevel.Error:
                    cell.PutValue(rsv.Value);
                    Style s = cell.GetStyle();
                    s.Custom = rsv.GetFormatString();
                    cell.SetStyle(s);
                    break;
                // A Warning result blanks the cell instead of writing the original text.
                case LogLevel.Warning:
                    cell.PutValue(string.Empty);
                    break;
                default:
                    // Any other result is treated as text and passed through TranslateExpression
                    // before being written.
                    ReportWorkbookHelpers.SetTextValue(cell, TemplateTextResolver.TranslateExpression(cellText));
                    break;
            }
        }


        /// <summary>
        /// Outside the shapes-as-text HTML format, or when drawing the foreground icon, this adds a
        /// floating AutoShape anchored to the cell. The shape is sized from the sheet's
        /// DefaultFontSize. In that HTML format, a background shape is written as a coloured text
        /// symbol instead, and the method returns early.
        /// </summary>
        private static void UpdateCellWithShape(Aspose.Cells.Cell cell, NormeRex.Data.Xml.TableCell tableCell, SheetLayoutState reportTypeConverter, bool isForeGroundColor = false)
        {
            string txtValue;
            Aspose.Cells.Style txtStyle;

            if (reportTypeConverter.FileSaveFormat == FileSaveFormat.Html_ShapesAsText)
            {
                //In Case of HTML Output, Show Shapes as Text

                if (isForeGroundColor != true)
                {
                    txtValue = GetShapeSymbolCharactor(tableCell, false);

                    cell.PutValue(txtValue);
                    txtStyle = cell.GetStyle();
                    txtStyle.Font.Color = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(tableCell, false));
                    cell.SetStyle(txtStyle);

                    return;
                }
            }


            // The icon type is mapped to AutoShapeType by enum name, so Enum.Parse throws
            // ArgumentException for an icon name that AutoShapeType does not define.
            AutoShapeType shapeType = (AutoShapeType)Enum.Parse(typeof(AutoShapeType), ShapeIconExtensions.GetShapeIconType(tableCell, isForeGroundColor).ToString());
            Color shapeFillColor = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(tableCell, isForeGroundColor));
            Color shapeLineColor = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeLineColour(tableCell, isForeGroundColor));
            Aspose.Cells.Drawing.Shape shape;

            // A shape type with integer value 2072 is drawn as a thin bar, using a rectangle one
            // third as tall as it is wide. With DefaultFontSize 9 that is 2.97pt by 9pt, offset
            // down by 9 and right by 6 inside the cell.
            if ((int)shapeType == 2072)
            {
                shape = cell.Worksheet.Shapes.AddAutoShape(AutoShapeType.Rectangle,
                    cell.Row, (int)reportTypeConverter.DefaultFontSize,
                    cell.Column, 6, 1, 1);
                shape.HeightPt = reportTypeConverter.DefaultFontSize * 0.33;
                shape.WidthPt = reportTypeConverter.DefaultFontSize;
            }
            else
            {
                shape = cell.Worksheet.Shapes.AddAutoShape(shapeType, cell.Row, 2, cell.Column, 2, 1, 1);
                // Every other shape is a square of 1.2 times the font size, so 10.8pt at size 9,
                // offset 2 by 2 from the cell corner.
                shape.HeightPt = shape.WidthPt = reportTypeConverter.DefaultFontSize * 1.2;
            }

            shape.Fill.FillType = FillType.Solid;
            shape.Fill.SolidFill.Color = shapeFillColor;
            shape.Line.FillType = FillType.Solid;

            // The bar's outline uses its fill colour so it shows as one solid block. Other shapes
            // get their separate line colour.
            shape.Line.SolidFill.Color = ((int)shapeType == 2072) ? shapeFillColor : shapeLineColor;
            shape.Line.Weight = 1;
            // Move lets the shape follow its cell when rows or columns shift, without being
            // resized with it.
            shape.Placement = PlacementType.Move;
            
            // The cell gets three spaces of text, while the shape itself floats over the cell.
            cell.PutValue("   ");
        }


        private static string GetShapeSymbolCharactor(NormeRex.Data.Xml.TableCell tableCell, bool isForeGroundColor = false)
        {
            string txtValue = string.Empty;

            switch (ShapeIconExtensions.GetShapeIconType(tableCell, isForeGroundColor))
            {
                case ShapeIconType.Circle: txtValue = System.Char.ConvertFromUtf32(9679); break;
                case ShapeIconType.Line: txtValue = "−"; break;
            }

            return txtValue;
        }

        /// <summary>
        /// Writes a cell that carries both text and a shape icon. For normal output, the foreground
        /// shape is drawn and the text is written padded with leading spaces by GetCellText. For
        /// shapes-as-text HTML, the symbol is prefixed to the unpadded text, and only those leading
        /// characters are recoloured with the shape fill colour.
        /// </summary>
        private static void UpdateCellWithCombinedShape(SheetLayoutState reportTypeConverter, NormeRex.Data.Xml.TableCell tableCell, Aspose.Cells.Cell cell, bool isNumeric)
        {
            string txtValue;

            if (reportTypeConverter.FileSaveFormat != FileSaveFormat.Html_ShapesAsText)
            {
                UpdateCellWithShape(
                    cell,
                    tableCell,
                    reportTypeConverter,
                    true
                    );

                WriteCellValue(cell, GetCellText(tableCell), isNumeric);
            }
            else
            {
                //In Case of HTML Output, Combine Characters 

                txtValue = GetCellText(tableCell, true);

                string txtShape = GetShapeSymbolCharactor(tableCell, true);

                txtValue = string.Concat(txtShape, txtValue);

                WriteCellValue(cell, txtValue, isNumeric);

                // Colouring characters 0 to txtShape.Length assumes the stored value still starts
                // with the symbol. An empty symbol gives a zero-length run.
                cell.Characters(0, txtShape.Length).Font.Color = ReportHelpers.ParseColor(ShapeIconExtensions.GetShapeFillColour(tableCell, true));
            }
        }


        /// <summary>
        /// Dispatch order: shape icon settings first, then Rep, Text, and Shape. A cell with none
        /// of these gets an empty string, which clears it. The Rep and Text branches both rely on
        /// GetCellText, which itself prefers Text over Rep.
        /// </summary>
        internal static void WriteTableCell(SheetLayoutState reportTypeConverter, NormeRex.Data.Xml.TableCell tableCell, Aspose.Cells.Cell cell, bool isNumeric)
        {
            if (ShapeIconExtensions.HasShapeIconSettings(tableCell))
            { UpdateCellWithCombinedShape(reportTypeConverter, tableCell, cell, isNumeric); }
            else
            {
                if (tableCell.Rep != null)
                {
                    WriteCellValue(cell, GetCellText(tableCell), isNumeric);
                }
                else if (tableCell.Text != null)
                {
                    WriteCellValue(cell, GetCellText(tableCell), isNumeric);
                }
                else if (tableCell.Shape != null)
                {
                    UpdateCellWithShape(
                        cell,
                        tableCell,
                        reportTypeConverter);
                }
                else
                {
                    WriteCellValue(cell, string.Empty, isNumeric);
                }
            }
        }


        /// <summary>
        /// Takes the first text of the first rep, then lets the cell's own first Text override it.
        /// A non-null but empty Rep or Text array throws IndexOutOfRangeException.
        /// </summary>
        internal static string GetCellText(TableCell tableCell, bool isCombinedShape = false)
        {
            string cellText = string.Empty;

            if (tableCell.Rep != null)
            {
                if (tableCell.Rep[0].Text != null)
                {
                    cellText = tableCell.Rep[0].Text[0];
                }
            }

            if (tableCell.Text != null)
            {
                cellText = tableCell.Text[0];
            }

            if (ShapeIconExtensions.HasShapeIconSettings(tableCell))
            {
                if (isCombinedShape)
                {
                    return cellText;
                }

                // Five leading spaces leave room for the icon shape drawn over the left of the
                // cell. Combined HTML output skips them because the symbol is prepended as text.
                return string.Concat("     ", cellText);
            }

            return cellText;


        }


        /// <summary>
        /// Draws top and bottom borders on every cell of a table row. Despite their names,
        /// currentRow and noOfRows act as the position along the row here: index 0 also gets a left
        /// border, and an index equal to noOfRows gets a right border. For example, with noOfRows
        /// 4, only positions 0 and 4 get side borders.
        /// </summary>
        internal static void ApplyTableBorders(Aspose.Cells.Cell cell, GroupTable dataTable, int currentRow, int noOfRows)
        {
            if (dataTable.DisplayTableBorder)
            {
                Style style = cell.GetStyle();

                SetBorderLine(style,
                        Aspose.Cells.BorderType.TopBorder,
                        dataTable.TableBorderColour,
                        ThinBorderStyle);

                SetBorderLine(style,
                        Aspose.Cells.BorderType.BottomBorder,
                        dataTable.TableBorderColour,
                        ThinBorderStyle);

                if (currentRow == 0)
                {
                    SetBorderLine(style, Aspose.Cells.BorderType.LeftBorder, dataTable.TableBorderColour,
                        ThinBorderStyle);
                }

                if (currentRow == noOfRows)
                {
                    SetBorderLine(style, Aspose.Cells.BorderType.RightBorder, dataTable.TableBorderColour,
                        ThinBorderStyle);
                }
                cell.SetStyle(style);
            }

        }

        /// <summary>
        /// Top and bottom borders on every cell, with left and right borders decided per logical
        /// column by UpdateGridTableVerticalBorderInternal. The third argument is used as that
        /// column index.
        /// </summary>
        internal static void ApplyTableBorders(Aspose.Cells.Cell cell, GroupTable dataTable, int currentRow)
        {
            if (!dataTable.DisplayTableBorder)
            {
                return;
            }
            Style style = cell.GetStyle();

            SetBorderLine(style,
                Aspose.Cells.BorderType.TopBorder,
                dataTable.TableBorderColour,
                ThinBorderStyle);

            SetBorderLine(style,
                Aspose.Cells.BorderType.BottomBorder,
                dataTable.TableBorderColour,
                ThinBorderStyle);

            UpdateGridTableVerticalBorderInternal(cell, dataTable, currentRow, style);

            cell.SetStyle(style);
        }

        /// <summary>
        /// The top border is added only on body row 0 when no header row is displayed, so the table
        /// still has a top edge. For horizontal reps it also needs a rowspan of 1. Side borders
        /// follow the column rules in UpdateGridTableVerticalBorderInternal.
        /// </summary>
        internal static void ApplyCellBorders(Aspose.Cells.Cell cell, GroupTable dataTable, int currentRow, int colIndex, int rowspan = 1)
        {


            if (!dataTable.DisplayTableBorder)
            {
                return;
            }

            Style style = cell.GetStyle();

            if (!(((dataTable.Header != null) && (dataTable.Header.DisplayHeaderRow)) || (currentRow != 0)))
            {
                if ((dataTable.RepOrientation == RepOrientation.Vertical) ||
                    ((rowspan == 1) && (dataTable.RepOrientation == RepOrientation.Horizontal)))

                    SetBorderLine(style,
                                Aspose.Cells.BorderType.TopBorder,
                                dataTable.TableBorderColour,
                                ThinBorderStyle);
            }

            UpdateGridTableVerticalBorderInternal(cell, dataTable, colIndex, style);

            cell.SetStyle(style);

        }

        /// <summary>
        /// A logical column spans MaxRepCount sheet columns. The left border goes only on the first
        /// sheet column of that span and the right border only on the last one, so rep cells inside
        /// a column stay unruled. A span of 1, or horizontal orientation, borders every cell. The
        /// map and border flags are rebuilt on each call.
        /// </summary>
        private static void UpdateGridTableVerticalBorderInternal(Aspose.Cells.Cell cell,
            GroupTable dataTable, int colIndex, Style style)
        {
            int[] columnStartColumnMap = GetCorrectColumnMergeMap(dataTable);

            CellBorderState[] tableHeaderInfo = ReportHelpers.BuildColumnBorders(dataTable);


            if (tableHeaderInfo[colIndex].LeftBorderPresence)
            {

                if (ReportHelpers.MaxRepCount(dataTable, colIndex)
                    == 1 || cell.Column == columnStartColumnMap[colIndex]
                    || dataTable.RepOrientation == RepOrientation.Horizontal)
                {
                    SetBorderLine(style, BorderType.LeftBorder, dataTable.TableBorderColour,
                        ThinBorderStyle);

                }
            }

            if (tableHeaderInfo[colIndex].RightBorderPresence)
            {
                if (ReportHelpers.MaxRepCount(dataTable, colIndex) == 1 ||
                    (cell.Column == (columnStartColumnMap[colIndex] + ReportHelpers.MaxRepCount(dataTable, colIndex) - 1)
                    || dataTable.RepOrientation == RepOrientation.Horizontal))
                {

                    SetBorderLine(style, BorderType.RightBorder, dataTable.TableBorderColour,
                        ThinBorderStyle);

                }
            }
        }

        /// <summary>
        /// Sets one border side in the table's border colour. It does nothing when the table hides
        /// borders, and it defaults to the thin style.
        /// </summary>
        internal static void ApplyBorder(Aspose.Cells.Cell cell,
            GroupTable dataTable, Aspose.Cells.BorderType borderType,
            Aspose.Cells.CellBorderType cbt = ThinBorderStyle)
        {

            if (!dataTable.DisplayTableBorder)
            {
                return;
            }

            Style style = cell.GetStyle();
            SetBorderLine(style, borderType,
                dataTable.TableBorderColour,
                cbt);

            cell.SetStyle(style);
        }

        /// <summary>
        /// Bold, top-aligned, centred and wrapped, with a solid pattern. No colour or font size is
        /// set here.
        /// </summary>
        internal static void ApplyDefaultHeaderStyle(Aspose.Cells.Cell cell)
        {
            Style style = cell.GetStyle();
            style.Pattern = BackgroundType.Solid;
            style.Font.IsBold = true;
            style.VerticalAlignment = TextAlignmentType.Top;
            style.HorizontalAlignment = TextAlignmentType.Center;
            style.IsTextWrapped = true;
            cell.SetStyle(style);
        }

        /// <summary>
        /// Alignment comes from the header column's AlignmentHeader. Rotate90 overrides it with
        /// bottom-centred, unwrapped text at 90 degrees.
        /// </summary>
        internal static void ApplyHeaderCellStyle(Aspose.Cells.Cell cell, GroupTable dataTable, int noOfCol, bool displayGridTableVerticalBorder, SheetLayoutState reportTypeConverter)
        {
            Style style = cell.GetStyle();
            style.Pattern = BackgroundType.Solid;
            style.Font.IsBold = true;
            style.VerticalAlignment = TextAlignmentType.Top;

            TableHeader tableHeader = dataTable.Header;

            style.HorizontalAlignment = SheetHelpers.MapAlignment(tableHeader.Col[noOfCol].AlignmentHeader);

            style.IsTextWrapped = true;
            if (tableHeader.Col[noOfCol].Rotate90)
            {
                style.RotationAngle = 90;
                style.VerticalAlignment = TextAlignmentType.Bottom;
                style.HorizontalAlignment = TextAlignmentType.Center;
                style.IsTextWrapped = false;
            }
            FontFormatter.ApplyDefaultFont(style.Font, reportTypeConverter);
            // The style must be stored before borders are applied, because ApplyTableBorders
            // re-reads the style from the cell.
            cell.SetStyle(style);
            if (displayGridTableVerticalBorder)
            {
                // noOfCol is passed as the column index for the vertical border rules.
                ApplyTableBorders(cell, dataTable, noOfCol);
            }
        }


        /// <summary>
        /// Colours are layered so that cell-level BackColour and ForeColour override the row's.
        /// Horizontal alignment comes from the cell if specified, else the header's AlignmentBody
        /// for that column, else Left. currentRep is 1-based and picks which rep decides strikeout.
        /// It is also passed on as the rowspan for ApplyCellBorders.
        /// </summary>
        internal static void ApplyBodyCellStyle(Aspose.Cells.Cell cell, GroupTable dataTable, SheetLayoutState reportTypeConverter, int currentRow, int noOfCol, bool displayGridTableVerticalBorder, int currentRep = 1, bool strikeOut = false)
        {
            Style style = cell.GetStyle();
            style.Pattern = BackgroundType.Solid;
            style.VerticalAlignment = TextAlignmentType.Top;

            TableRow tableRow = dataTable.Row[currentRow];
            if (tableRow.BackColour != null)
            {
                style.ForegroundColor = ReportHelpers.ParseColor(tableRow.BackColour);
            }

            if (tableRow.ForeColour != null)
            {
                style.Font.Color = ReportHelpers.ParseColor(tableRow.ForeColour);
            }

            TableCell tableCell = tableRow.Col[noOfCol];
            style.IsTextWrapped = tableCell.WrapText;

            if (tableCell.BackColour != null)
            {
                style.ForegroundColor = ReportHelpers.ParseColor(tableCell.BackColour);
            }

            if (tableCell.ForeColour != null)
            {
                style.Font.Color = ReportHelpers.ParseColor(tableCell.ForeColour);
            }

            if (tableCell.AlignmentSpecified)
            {
                style.HorizontalAlignment = SheetHelpers.MapAlignment(tableCell.Alignment);
            }
            else
            {
                style.HorizontalAlignment = (dataTable.Header != null) ? SheetHelpers.MapAlignment(dataTable.Header.Col[noOfCol].AlignmentBody) : TextAlignmentType.Left;
            }

            style.Font.IsBold = (tableCell.BoldSpecified && tableCell.Bold);

            style.Font.Underline = tableCell.Underline ? Aspose.Cells.FontUnderlineType.Single : FontUnderlineType.None;

            if (strikeOut == true)
            {
                bool isdataSelected = false;

                // A rep is struck out when it is marked Strikethrough or its XYData is flagged.
                // Rep cells in strikeout mode are also set to Justify. If there is no matching
                // rep, the cell-level Strikethrough flag decides.
                if ((tableCell.Rep != null) && tableCell.Rep.Count() >= currentRep && currentRep > 0)
                {
                    NormeRex.Data.Xml.TableCellRep rep = tableCell.Rep[currentRep - 1];
                    isdataSelected = rep.Strikethrough || (rep.XYData != null && rep.XYData.FlaggedSpecified && rep.XYData.Flagged);
                    style.HorizontalAlignment = TextAlignmentType.Justify;
                }
                else if (tableCell.Strikethrough)
                {
                    isdataSelected = true;
                }

                if (isdataSelected)
                {
                    style.Font.IsStrikeout = true;
                }
            }

            FontFormatter.ApplyDefaultFont(style.Font, reportTypeConverter);

            // A per-cell font name is applied after the defaults, so it is the final font name.
            if (!String.IsNullOrEmpty(tableCell.FontName))
            {
                style.Font.Name = tableCell.FontName;
            }


            cell.SetStyle(style);


            if (displayGridTableVerticalBorder)
            {
                ApplyCellBorders(cell, dataTable, currentRow, noOfCol, currentRep);
            }
        }

        /// <summary>
        /// Draws the group separator as a bottom border on the previous row, across the sheet
        /// columns the table occupies. Each logical column adds its width to CurrentColumn: the max
        /// rep count for vertical reps, the header MergeColumns when above 1, else 1. For example,
        /// vertical columns with rep counts 2, 1 and 3 move it by 6. It then borders cells from
        /// LastElementEndColumn up to that point and restores CurrentColumn to
        /// LastElementEndColumn.
        /// </summary>
        internal static void ApplyGroupSeparators(Worksheet currentWorksheet,
            SheetLayoutState reportTypeConverter, GroupTable dataTable)
        {
            if (dataTable.GroupSeparatorStyle == LineStyle.None)
            {
                return;
            }

            Aspose.Cells.CellBorderType lineStyle = Aspose.Cells.CellBorderType.Thin;
            if (dataTable.GroupSeparatorStyle == LineStyle.Thick)
            {
                lineStyle = Aspose.Cells.CellBorderType.Thick;
            }

            // Rows are grouped by their Col array and the largest array length is taken. A table
            // with no rows makes Max throw InvalidOperationException.
            int maxDataItem = dataTable.Row.GroupBy(x => x.Col).Max(x => x.Key.Length);

            if (maxDataItem <= 0)
            {
                return;

            }

            // The row with the most cells decides how many logical columns are walked.
            TableRow targetTableRow = dataTable.Row.First(x => x.Col.Count() == maxDataItem);

            for (int j = 0; j < targetTableRow.Col.Count(); j++)
            {


                int targetCount = ReportHelpers.MaxRepCount(dataTable, j);

                int pivot = 1;

                if (dataTable.RepOrientation == RepOrientation.Vertical)
                {
                    pivot = targetCount;
                }
                else
                {
                    if (dataTable.Header != null)
                    {
                        if (dataTable.Header.Col[j].MergeColumns > 1)
                        {
                            pivot = (int)dataTable.Header.Col[j].MergeColumns;
                        }

                    }
                }


                reportTypeConverter.CurrentColumn += pivot;
            }

            int cellCount = reportTypeConverter.LastElementEndColumn;

            while (cellCount < reportTypeConverter.CurrentColumn)
            {

                Aspose.Cells.Cell updateCell = currentWorksheet.Cells[reportTypeConverter.CurrentCellRow - 1, cellCount];


                Style style = updateCell.GetStyle();

                style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = lineStyle;
                updateCell.SetStyle(style);

                cellCount = cellCount + 1;
            }

            reportTypeConverter.CurrentColumn = reportTypeConverter.LastElementEndColumn;
        }

        /// <summary>
        /// Horizontal reps never widen a column, so this returns 1. For vertical reps it returns
        /// the largest Rep count in that column across all body rows, with a minimum of 1.
        /// </summary>
        internal static int GetMaxRepCount(GroupTable gridTable, int index)
        {
            int maxMergeCount = 1;

            if (gridTable.RepOrientation == RepOrientation.Horizontal)
            {
                return maxMergeCount;
            }

            TableRow[] bodyTableRow = gridTable.Row;

            for (int indexRow = 0; indexRow < bodyTableRow.Count(); indexRow++)
            {

                TableRow tableRow = bodyTableRow[indexRow];

                if (tableRow.Col[index].Rep != null)
                {
                    int tmpMergeCount = tableRow.Col[index].Rep.Count();

                    if (maxMergeCount < tmpMergeCount)
                    {
                        maxMergeCount = tmpMergeCount;
                    }
                }
            }


            return maxMergeCount;
        }

        /// <summary>
        /// Returns how many sheet rows a body row needs, with a minimum of 1. A rep takes one row,
        /// or its chunk count divided by RepMatrixColumns, rounded up. Horizontal reps stack, so
        /// reps of 1 and 3 rows give 4, with repSpacing offsets [0, 1]. Vertical reps take the
        /// tallest one, with all offsets 0. repSpacing comes from whichever column needs the most
        /// rows, and the first such column wins a tie.
        /// </summary>
        internal static int GetMaxRowSpan(GroupTable dataTable, int currentBodyRow, out IReadOnlyList<int> repSpacing)
        {
            int maxRepCount = 0;
            repSpacing = new List<int>();

            TableCell[] tableCell = ((dataTable.Row)[currentBodyRow]).Col;

            for (int indexCol = 0; indexCol < tableCell.Count(); indexCol++)
            {
                TableCell cd = tableCell[indexCol];

                var repSpacingInternal = new List<int>();
                if (cd.Rep != null)
                {
                    int currentRepTotalElement = 0;

                    var tableCellReps = cd.Rep;

                    for (int indexRep = 0; indexRep < tableCellReps.Count(); indexRep++)
                    {
                        var td = tableCellReps[indexRep];

                        repSpacingInternal.Add((dataTable.RepOrientation == RepOrientation.Horizontal) ? currentRepTotalElement : 0);

                        int numOfRow = 0;

                        if (td.XYData == null || !td.XYData.RepMatrixColumnsSpecified)
                        {
                            numOfRow = numOfRow + 1;
                        }
                        else
                        {
                            // A part-filled matrix row counts: 7 chunks over 3 matrix columns give 3
                            // rows. A RepMatrixColumns of 0 throws DivideByZeroException.
                            numOfRow = numOfRow + ((td.XYData.Chunk.Count() + td.XYData.RepMatrixColumns - 1) / td.XYData.RepMatrixColumns);
                        }


                        if (dataTable.RepOrientation == RepOrientation.Horizontal)
                        {
                            currentRepTotalElement = currentRepTotalElement + numOfRow;
                        }
                        else
                        {
                            if (currentRepTotalElement < numOfRow)
                            {
                                currentRepTotalElement = numOfRow;
                            }
                        }
                    }


                    if (maxRepCount < currentRepTotalElement)
                    {
                        repSpacing = new List<int>(repSpacingInternal);
                        maxRepCount = currentRepTotalElement;
                    }
                }
            }

            if (maxRepCount == 0)
            {
                return 1;
            }
            return maxRepCount;
        }

        /// <summary>
        /// Start sheet offset of each logical column relative to the table's first column, as
        /// running totals of MaxRepCount. For example, rep counts 1, 3 and 2 give [0, 1, 4].
        /// Without a header, the column count comes from the first body row.
        /// </summary>
        private static int[] GetCorrectColumnMergeMap(GroupTable dataTable)
        {
            int totalColumnNbr;

            if (dataTable.Header != null)
            {
                totalColumnNbr = dataTable.Header.Col.Count();
            }
            else
            {
                totalColumnNbr = dataTable.Row[0].Col.Count();
            }

            int[] columnStartColumnMap = new int[totalColumnNbr];

            int size = 0;
            for (int noOfCol = 0; noOfCol < totalColumnNbr; noOfCol++)
            {
                columnStartColumnMap[noOfCol] = size;
                size = size + ReportHelpers.MaxRepCount(dataTable, noOfCol);
            }
            return columnStartColumnMap;
        }

        /// <summary>
        /// One entry per logical column, with null where no width is given. Header widths are read
        /// first, and any body cell with a width overrides them, with the last row setting a width
        /// winning. A body row with more cells than the array throws IndexOutOfRangeException.
        /// </summary>
        internal static double?[] GetColumnWidths(GroupTable dataTable)
        {
            var outputList = new double?[
              (dataTable.Header != null) ? dataTable.Header.Col.Count() : dataTable.Row[0].Col.Count()];

            if (dataTable.Header != null)
            {
                for (int i = 0; i < dataTable.Header.Col.Count(); i++)
                {
                    if (dataTable.Header.Col[i].ColumnWidthSpecified)
                    {
                        outputList[i] = dataTable.Header.Col[i].ColumnWidth;
                    }

                }
            }

            //Check Column Width in the Body

            TableRow[] tableRow = dataTable.Row;
            for (int indexRow = 0; indexRow < tableRow.Count(); indexRow++)
            {
                TableRow rd = tableRow[indexRow];
                for (int indexCol = 0; indexCol < rd.Col.Count(); indexCol++)
                {
                    if (rd.Col[indexCol].ColumnWidthSpecified)
                    {
                        outputList[indexCol] = rd.Col[indexCol].ColumnWidth;
                    }

                }

            }
            return outputList;
        }

        /// <summary>
        /// Registers sheet columns with the layout state without moving CurrentColumn. Vertical
        /// reps register number consecutive indexes starting at CurrentColumn. Horizontal reps
        /// register only CurrentColumn, whatever number is.
        /// </summary>
        internal static void AdvanceColumnPosition(SheetLayoutState reportTypeConverter, GroupTable dataTable, int number)
        {
            if (dataTable.RepOrientation == RepOrientation.Vertical)
            {
                for (int i = 0; i < number; i++)
                {
                    reportTypeConverter.AddColumnIndex(reportTypeConverter.CurrentColumn + i);
                }
            }
            else
            {
                reportTypeConverter.AddColumnIndex(reportTypeConverter.CurrentColumn);
            }
        }

        /// <summary>
        /// The border colour is parsed from its string with ReportHelpers.ParseColor on every call.
        /// </summary>
        internal static void SetBorderLine(Aspose.Cells.Style style, Aspose.Cells.BorderType borderType, string htmlColor, Aspose.Cells.CellBorderType borderLineStyle = Aspose.Cells.CellBorderType.Thin)
        {
            style.Borders[borderType].LineStyle = borderLineStyle;
            style.Borders[borderType].Color = ReportHelpers.ParseColor(htmlColor);
        }

        /// <summary>
        /// Every border setting except None maps to a solid data bar border.
        /// </summary>
        internal static Aspose.Cells.DataBarBorderType ToDataBarType(
            this NormeRex.Data.Xml.ConditionalFormattingDataBarBorder source)
        {
            return (source == NormeRex.Data.Xml.ConditionalFormattingDataBarBorder.None)
                ? Aspose.Cells.DataBarBorderType.None
                : Aspose.Cells.DataBarBorderType.Solid;
        }

        /// <summary>
        /// Every fill setting except Gradient maps to a solid data bar fill.
        /// </summary>
        internal static Aspose.Cells.DataBarFillType ToDataBarType(
            this NormeRex.Data.Xml.ConditionalFormattingDataBarFill source)
        {
            return (source == NormeRex.Data.Xml.ConditionalFormattingDataBarFill.Gradient)
                ? Aspose.Cells.DataBarFillType.Gradient
                : Aspose.Cells.DataBarFillType.Solid;
        }
    }
}
