/*
 * Turns a group-table XML element into a GroupTableInfo model and then renders that model onto an
 * Aspose.Cells worksheet. CreateElementInfo reads the table options first, then the column layout,
 * then the header and body rows. It keeps this order because column parsing depends on the rep
 * orientation, and every cell is linked to its column by position. RenderElement places the table
 * to the right of the previous element, writes the header and each row, and draws separator
 * borders. It then sets column widths and advances the shared SheetLayoutState so the next element
 * starts after this table. BeginCell and DrawCellEdges style one cell at a time, layering row,
 * column and cell settings.
 */
using Aspose.Cells;
using Aspose.Cells.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Linq;
using XmlToExcel;
using XmlToExcel.ObjectModel;
using AutoShapeType = XmlToExcel.ObjectModel.AutoShapeType;

namespace Charting
{
    internal partial class GroupTableWriter : ElementRenderer
    {
        #region Constants

        /// <summary>
        /// Names of the child elements and attributes looked up in the table XML.
        /// </summary>
        private const string HEADER = "Header";
        private const string COL = "Col";
        private const string REP = "Rep";
        private const string ROW = "Row";
        private const string BACK_COLOUR = "BackColour";
        private const string FORE_COLOUR = "ForeColour";
        private const string COLUMN_WIDTH = "ColumnWidth";
        private const string AUTOFIT = "AutoFit";
        private const string BORDER_RIGHT = "BorderRight";
        private const string BORDER_LEFT = "BorderLeft";
        private const string ALIGNMENT_HEADER = "AlignmentHeader";
        private const string ALIGNMENT_BODY = "AlignmentBody";
        private const string FORMAT_AS_TEXT = "FormatAsText";
        private const string SHAPE = "Shape";
        private const string TYPE = "Type";
        private const string FILL_COLOUR = "FillColour";
        private const string LINE_COLOUR = "LineColour";
        private const string GROUP_SEPARATOR_STYLE = "GroupSeparatorStyle";
        private const string REP_ORIENTATION = "RepOrientation";
        protected const string Rotate90Attribute = "Rotate90";

        // Sheet column where the table being rendered starts; column offsets are relative to it.
        private int groupTableStartColumn;

        #endregion

        #region Public Methods

        internal override ElementInfo CreateElementInfo(XmlNode elementNode)
        {
            XmlNode tableNode = (XmlNode)elementNode.ValidateNotNull(Resource1.ErrorGroupTableNodeNull);

            // The ID attribute is required: when it is missing the indexer returns null and
            // reading Value throws a NullReferenceException.
            GroupTableInfo groupTableInfo = new GroupTableInfo(tableNode.Attributes[ID].Value);
            this.ReadCommonAttributes(tableNode, groupTableInfo);
            // Options must be read before columns, because GetColumnInfo rejects merged columns
            // only when RepOrientation is already Vertical.
            this.GetGroupOptionInfo(tableNode, groupTableInfo);
            // Columns must exist before any row is parsed, since GetRowInfo links the i-th cell of
            // a row to Columns[i].
            groupTableInfo.Columns.AddRange(this.GetColumnInfo(tableNode, groupTableInfo));

            TableRowInfo tableHeaderInfo = null;
            List<TableRowInfo> tableRowInfo = new List<TableRowInfo>();

            XmlNode headerNode = tableNode.SelectSingleNode(HEADER);
            if (headerNode != null)
            {

                // The header is parsed like any row and then forced to bold, wrapped text and a
                // full box border.
                tableHeaderInfo = this.GetRowInfo(groupTableInfo, headerNode);

                if (headerNode.Attributes[HEIGHT, VALUE] != null)
                    tableHeaderInfo.Height = headerNode.Attributes[HEIGHT, VALUE].Value.TryParseNumericValue();

                tableHeaderInfo.IsBold = true;
                tableHeaderInfo.IsHeader = true;
                tableHeaderInfo.IsTextWrapped = true;
                tableHeaderInfo.BorderType = BorderType.TopBorder | BorderType.BottomBorder | BorderType.RightBorder | BorderType.LeftBorder;
            }

            foreach (XmlNode rowNode in tableNode.SelectNodes(ROW))
                tableRowInfo.Add(this.GetRowInfo(groupTableInfo, rowNode));

            // Without a header, the first body row takes the full box border the header would
            // otherwise have; the OR keeps any flags it already had.
            if (tableRowInfo.Count > 0 && headerNode == null)
                tableRowInfo[0].BorderType |= (BorderType.TopBorder | BorderType.BottomBorder | BorderType.RightBorder | BorderType.LeftBorder);

            groupTableInfo.HeaderRow = tableHeaderInfo;
            groupTableInfo.Rows.AddRange(tableRowInfo);

            return groupTableInfo;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Both attributes are optional and leave the model's defaults when absent; Enum.Parse is
        /// case-sensitive and throws ArgumentException on an unknown name.
        /// </summary>
        private void GetGroupOptionInfo(XmlNode tableNode, GroupTableInfo groupTableInfo)
        {
            if (tableNode.Attributes[GROUP_SEPARATOR_STYLE] != null)
                groupTableInfo.LineStyle = (GroupTableLineStyle)Enum.Parse(typeof(GroupTableLineStyle), tableNode.Attributes[GROUP_SEPARATOR_STYLE].Value);
            if (tableNode.Attributes[REP_ORIENTATION] != null)
                groupTableInfo.RepOrientation = (GroupTableRepOrientation)Enum.Parse(typeof(GroupTableRepOrientation), tableNode.Attributes[REP_ORIENTATION].Value);
        }

        /// <summary>
        /// Builds one TableColumnInfo per column and works out how many sheet columns each one
        /// needs and where it starts.
        /// </summary>
        private List<TableColumnInfo> GetColumnInfo(XmlNode tableNode, GroupTableInfo groupTableInfo)
        {
            List<TableColumnInfo> columnInfo = new List<TableColumnInfo>();

            // The column count comes from the header's children, or from the first row's children
            // when there is no header; with neither it stays 1. ChildNodes counts every kind of
            // child node, not only elements.
            int numColumns = 1;
            XmlNode headerNode = tableNode.SelectSingleNode(HEADER);
            if (headerNode != null)
            {
                numColumns = headerNode.ChildNodes.Count;
            }
            else
            {
                XmlNode rowNode = tableNode.SelectSingleNode(ROW);
                if (rowNode != null)
                    numColumns = rowNode.ChildNodes.Count;
            }

            // An element with no children yields an empty column list, and no per-column settings
            // are read.
            if (numColumns == 0)
                return columnInfo;

            for (int i = 0; i < numColumns; i++)
            {
                TableColumnInfo tableColumnInfo = new TableColumnInfo();
                columnInfo.Add(tableColumnInfo);
            }

            // Extract header details
            if (headerNode != null)
            {
                for (int i = 0; i < headerNode.ChildNodes.Count; i++)
                {
                    if (headerNode.ChildNodes[i].Attributes[COLUMN_WIDTH, VALUE] != null)
                        columnInfo[i].ColumnWidth = headerNode.ChildNodes[i].Attributes[COLUMN_WIDTH, VALUE].Value.TryParseNumericValue();

                    if (headerNode.ChildNodes[i].Attributes[AUTOFIT, VALUE] != null)
                        columnInfo[i].Autofit = bool.Parse(headerNode.ChildNodes[i].Attributes[AUTOFIT, VALUE].Value);

                    if (headerNode.ChildNodes[i].Attributes[ALIGNMENT_HEADER] != null)
                        columnInfo[i].HeaderTextAlignment = (GroupTableTextAlignment)Enum.Parse(typeof(GroupTableTextAlignment), headerNode.ChildNodes[i].Attributes[ALIGNMENT_HEADER].Value);

                    if (headerNode.ChildNodes[i].Attributes[ALIGNMENT_BODY] != null)
                        columnInfo[i].BodyTextAlignment = (GroupTableTextAlignment)Enum.Parse(typeof(GroupTableTextAlignment), headerNode.ChildNodes[i].Attributes[ALIGNMENT_BODY].Value);

                    if (headerNode.ChildNodes[i].Attributes[FORMAT_AS_TEXT, VALUE] != null)
                        columnInfo[i].FormatAsText = bool.Parse(headerNode.ChildNodes[i].Attributes[FORMAT_AS_TEXT, VALUE].Value);

                    if (headerNode.ChildNodes[i].Attributes[COL_SPAN, VALUE] != null)
                    {
                        columnInfo[i].MergeColumns = int.Parse(headerNode.ChildNodes[i].Attributes[COL_SPAN, VALUE].Value);

                        if (columnInfo[i].MergeColumns > 1 && groupTableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                            throw new NotSupportedException(Resource1.ErrorRepOrientationVerticalNotSupportedWithMerge);
                    }

                    // Left and right borders default to on; the attribute can only switch one off.
                    bool borderRight = true;
                    if (headerNode.ChildNodes[i].Attributes[BORDER_RIGHT, VALUE] != null)
                        borderRight = bool.Parse(headerNode.ChildNodes[i].Attributes[BORDER_RIGHT, VALUE].Value);

                    if (borderRight)
                        columnInfo[i].BorderType |= BorderType.RightBorder;

                    bool borderLeft = true;
                    if (headerNode.ChildNodes[i].Attributes[BORDER_LEFT, VALUE] != null)
                        borderLeft = bool.Parse(headerNode.ChildNodes[i].Attributes[BORDER_LEFT, VALUE].Value);

                    if (borderLeft)
                        columnInfo[i].BorderType |= BorderType.LeftBorder;
                }

                // Neighbouring columns share an edge, so both must agree on it
                for (int i = 0; i < columnInfo.Count - 1; i++)
                {
                    // For example, column 0 with BorderRight false also clears the left border of
                    // column 1, and column 2 with BorderLeft false clears the right border of
                    // column 1. One pass from left to right is enough because both rules only
                    // clear flags.
                    if (!columnInfo[i].BorderType.HasFlag(BorderType.RightBorder))
                        columnInfo[i + 1].BorderType &= ~BorderType.LeftBorder;

                    if (!columnInfo[i + 1].BorderType.HasFlag(BorderType.LeftBorder))
                        columnInfo[i].BorderType &= ~BorderType.RightBorder;
                }
            }

            // Extract cell counts from rows
            foreach (XmlNode rowNode in tableNode.SelectNodes(ROW))
            {
                // Cells are matched to columns by position, so a row with more cells than the
                // column count throws ArgumentOutOfRangeException.
                for (int i = 0; i < rowNode.ChildNodes.Count; i++)
                {
                    // A width on a row cell overrides the header's width, and later rows overwrite
                    // earlier ones.
                    if (rowNode.ChildNodes[i].Attributes[COLUMN_WIDTH, VALUE] != null)
                    {
                        columnInfo[i].ColumnWidth = rowNode.ChildNodes[i].Attributes[COLUMN_WIDTH, VALUE].Value.TryParseNumericValue();
                    }

                    // Continue calculating the colspan from the actual number of reps when we have one
                    int repCount = 1;

                    // Zero Rep children and one Rep child both count as a single cell.
                    XmlNodeList repNodes = rowNode.ChildNodes[i].SelectNodes(REP);
                    if ((repNodes != null) && (repNodes.Count > 1))
                        repCount = repNodes.Count;

                    // CellCount only grows, ending as the largest rep count seen for this column
                    // across all rows.
                    if (repCount > columnInfo[i].CellCount)
                    {
                        columnInfo[i].CellCount = repCount;
                    }
                }
            }

            // Offsets are running sums of CellCount, counted from the table's first column: counts
            // 1, 3, 2 give offsets 0, 1, 4.
            int offset = 0;
            foreach (TableColumnInfo column in columnInfo)
            {
                column.Offset = offset;
                offset += column.CellCount;
            }

            return columnInfo;
        }

        /// <summary>
        /// Builds a row model from one Header or Row element, pairing each child with the column at
        /// the same position, which GetColumnInfo must already have created.
        /// </summary>
        private TableRowInfo GetRowInfo(GroupTableInfo groupTableInfo, XmlNode rowNode)
        {
            TableRowInfo tableRowInfo = new TableRowInfo(null, null, null);
            for (int i = 0; i < rowNode.ChildNodes.Count; i++)
            {
                TableCellInfo tableCellInfo = this.GetCellInfo(rowNode.ChildNodes[i]);
                tableCellInfo.ColumnInfo = groupTableInfo.Columns[i];
                tableRowInfo.TableCells.Add(tableCellInfo);
            }

            if (rowNode.Attributes[BACK_COLOUR] != null)
                tableRowInfo.BackColour = rowNode.Attributes[BACK_COLOUR].Value;

            if (rowNode.Attributes[FORE_COLOUR] != null)
                tableRowInfo.ForeColour = rowNode.Attributes[FORE_COLOUR].Value;
            
            // In vertical orientation a row spans as many sheet rows as its longest rep list:
            // cells with 1, 3 and 2 reps give RowSpan 3. Shape cells carry no reps and never raise
            // it, and horizontal rows always span 1.
            int rowSpan = 1;
            if (groupTableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
            {
                foreach (TableCellInfo tableCellInfo in tableRowInfo.TableCells)
                {
                    if (tableCellInfo.CellReps.Count > rowSpan)
                        rowSpan = tableCellInfo.CellReps.Count;
                }
            }
            tableRowInfo.RowSpan = rowSpan;

            return tableRowInfo;
        }
        
        /// <summary>
        /// A cell is either a shape, when it has a Shape child, or text; the two cases exclude each
        /// other, and a shape cell gets no reps.
        /// </summary>
        private TableCellInfo GetCellInfo(XmlNode cellNode)
        {
            TableCellInfo tableCellInfo = new TableCellInfo();
            XmlNode shapeNode = cellNode.SelectSingleNode(SHAPE);
            if (shapeNode != null)
            {
                tableCellInfo.TableColumnType = TableColumnType.Shape;

                // The type name is parsed into the local AutoShapeType enum, not the Aspose one.
                if (shapeNode.Attributes[TYPE] != null)
                    tableCellInfo.AutoShapeType = (AutoShapeType)Enum.Parse(typeof(AutoShapeType), shapeNode.Attributes[TYPE].Value);

                if (shapeNode.Attributes[FILL_COLOUR] != null)
                    tableCellInfo.ShapeFillColour = shapeNode.Attributes[FILL_COLOUR].Value;

                if (shapeNode.Attributes[LINE_COLOUR] != null)
                    tableCellInfo.ShapeLineColour = shapeNode.Attributes[LINE_COLOUR].Value;
            }
            else // Not a shape!
            {
                tableCellInfo.TableColumnType = TableColumnType.Text;
                XmlNodeList repNodes = cellNode.SelectNodes(REP);
                // Text with no Rep children becomes a single rep holding all of the cell's inner
                // text.
                if (repNodes == null || repNodes.Count == 0)
                {
                    tableCellInfo.CellReps.Add(new TableCellRepInfo(cellNode.InnerText));
                }
                else
                {
                    // Each Rep keeps its own colours on the rep itself, separate from the
                    // cell-level colours read below.
                    foreach (XmlNode repNode in repNodes)
                    {
                        TableCellRepInfo tableCellRepInfo = new TableCellRepInfo(repNode.InnerText);
                        if (repNode.Attributes[BACK_COLOUR] != null)
                            tableCellRepInfo.BackColour = repNode.Attributes[BACK_COLOUR].Value;

                        if (repNode.Attributes[FORE_COLOUR] != null)
                            tableCellRepInfo.ForeColour = repNode.Attributes[FORE_COLOUR].Value;

                        tableCellInfo.CellReps.Add(tableCellRepInfo);
                    }
                }
            }

            // Rotation and cell colours are read for shape cells and text cells alike.
            if (cellNode.Attributes[Rotate90Attribute, VALUE] != null)
                tableCellInfo.Rotate90 = bool.Parse(cellNode.Attributes[Rotate90Attribute, VALUE].Value);

            if (cellNode.Attributes[BACK_COLOUR] != null)
                tableCellInfo.BackColour = cellNode.Attributes[BACK_COLOUR].Value;

            if (cellNode.Attributes[FORE_COLOUR] != null)
                tableCellInfo.ForeColour = cellNode.Attributes[FORE_COLOUR].Value;

            return tableCellInfo;
        }

        internal override void RenderElement(Worksheet worksheet, SheetLayoutState locationInfo, ElementInfo elementInfo)
        {
            worksheet.ValidateNotNull(Resource1.ErrorMsgWorkSheetNull);
            locationInfo.ValidateNotNull(Resource1.ErrorMsgLocationInfoNull);
            var info = (GroupTableInfo)elementInfo.ValidateNotNull(Resource1.ErrorMsgeElementInfoNull);

            // The table starts in the column after the previous element and on the current row.
            // LastElementStartRow is recorded so DrawVerticalDividerLine can measure how many rows
            // the table used.
            locationInfo.CurrentCellColumn = locationInfo.LastElementEndColumn;
            locationInfo.LastElementStartRow = locationInfo.CurrentCellRow;
            // Kept in a field because DrawCellEdges compares sheet column indexes against column
            // Offsets, which count from the table's start.
            this.groupTableStartColumn = locationInfo.CurrentCellColumn;

            if (info.HeaderRow != null)
            {
                // The header height is applied to the current row before the header is written
                // into it.
                if (info.HeaderRow.Height.HasValue)
                    worksheet.Cells.Rows[locationInfo.CurrentCellRow].Height = info.HeaderRow.Height.Value;

                this.WriteTableRowsToWorkSheet(worksheet, locationInfo, info.HeaderRow, info);
            }

            foreach (TableRowInfo tableRowInfo in info.Rows)
            {
                this.WriteTableRowsToWorkSheet(worksheet, locationInfo, tableRowInfo, info);
                // In horizontal orientation a separator goes under every body row, but not under
                // the header.
                if (info.RepOrientation == GroupTableRepOrientation.Horizontal)
                    this.DrawHorizontalDividerLine(worksheet, locationInfo, info);
            }
            // Runs once after all rows and must come last, since it moves LastElementEndColumn
            // past this table, and the horizontal divider uses that value as its starting column.
            this.DrawVerticalDividerLine(worksheet, locationInfo, info);
        }

        /// <summary>
        /// Draws the style-dependent separator along the bottom of the row above CurrentCellRow.
        /// The table width is measured by advancing CurrentCellColumn from its entry value, so that
        /// value must equal LastElementEndColumn on entry; the method puts it back there
        /// afterwards.
        /// </summary>
        private void DrawHorizontalDividerLine(Worksheet worksheet, SheetLayoutState locationInfo, GroupTableInfo groupTableInfo)
        {
            if (groupTableInfo.LineStyle == GroupTableLineStyle.None)
                return;

            Aspose.Cells.CellBorderType cbt;
            // DottedRepBreak gives a medium dashed line; every other style except None gives a
            // solid medium line.
            if (groupTableInfo.LineStyle == GroupTableLineStyle.DottedRepBreak)
                cbt = CellBorderType.MediumDashed;
            else
                cbt = CellBorderType.Medium;

            foreach (TableColumnInfo c in groupTableInfo.Columns)
            {
                int cellCount = 1;
                // Width per column: horizontal orientation takes 1, or MergeColumns when that is
                // above 1; any other orientation takes CellCount. Merge values 0, 3, 1 give 1 + 3
                // + 1 = 5 sheet columns.
                if (groupTableInfo.RepOrientation != GroupTableRepOrientation.Horizontal)
                    cellCount = c.CellCount;
                else if (c.MergeColumns > 1)
                    cellCount = c.MergeColumns;
                locationInfo.CurrentCellColumn += cellCount;
            }

            for (int i = locationInfo.LastElementEndColumn; i < locationInfo.CurrentCellColumn; i++)
            {
                Cell cell = worksheet.Cells[(locationInfo.CurrentCellRow - 1), i];
                Style s = cell.GetStyle();
                s.Borders[BorderType.BottomBorder].LineStyle = cbt;
                cell.SetStyle(s);
            }

            locationInfo.CurrentCellColumn = locationInfo.LastElementEndColumn;
        }

        /// <summary>
        /// Finishes the table after all rows. It registers autofit columns, applies fixed widths
        /// and draws a solid medium line under the last row. It then moves LastElementEndColumn
        /// past the table and records the table's height in CurrentElementSetHeight.
        /// </summary>
        private void DrawVerticalDividerLine(Worksheet worksheet, SheetLayoutState locationInfo, GroupTableInfo groupTableInfo)
        {
            locationInfo.CurrentCellColumn = locationInfo.LastElementEndColumn;
            foreach (TableColumnInfo c in groupTableInfo.Columns)
            {
                // Only columns with MergeColumns == 0 are eligible, so a column whose header gave
                // ColSpan, at any value, skips both autofit and fixed width. AddUniqueRow receives
                // sheet column indexes: every sheet column of the table column outside horizontal
                // mode, only the first in horizontal mode.
                if (c.Autofit && c.MergeColumns == 0)
                {
                    if (groupTableInfo.RepOrientation != GroupTableRepOrientation.Horizontal)
                    {
                        for (int i = 0; i < c.CellCount; i++)
                        {
                            locationInfo.AddUniqueRow(locationInfo.CurrentCellColumn + i);
                        }
                    }
                    else
                    {
                        locationInfo.AddUniqueRow(locationInfo.CurrentCellColumn);
                    }
                }

                int cellCount = 1;
                if (groupTableInfo.RepOrientation != GroupTableRepOrientation.Horizontal)
                    cellCount = c.CellCount;
                else if (c.MergeColumns > 1)
                    cellCount = c.MergeColumns;

                // With ColumnWidth set, non-horizontal orientation and CellCount 3, the same width
                // goes on three adjacent sheet columns.
                if (c.ColumnWidth.HasValue && c.MergeColumns == 0)
                {
                    if (groupTableInfo.RepOrientation != GroupTableRepOrientation.Horizontal)
                    {
                        for (int i = 0; i < c.CellCount; i++)
                        {
                            worksheet.Cells.Columns[locationInfo.CurrentCellColumn + i].Width = c.ColumnWidth.Value;
                        }
                    }
                    else
                    {
                        worksheet.Cells.Columns[locationInfo.CurrentCellColumn].Width = c.ColumnWidth.Value;
                    }
                }
                locationInfo.CurrentCellColumn += cellCount;
            }

            for (int i = locationInfo.LastElementEndColumn; i < locationInfo.CurrentCellColumn; i++)
            {
                Cell cell = worksheet.Cells[(locationInfo.CurrentCellRow - 1), i];
                Style s = cell.GetStyle();
                // Unlike the per-row divider, this bottom line is always solid medium and is drawn
                // even when LineStyle is None.
                s.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Medium;
                cell.SetStyle(s);
            }

            // The next element begins in the column right after this table.
            locationInfo.LastElementEndColumn = locationInfo.CurrentCellColumn;

            // Rows used by the table: starting at row 4 and ending with CurrentCellRow 10 gives 6,
            // which replaces CurrentElementSetHeight only if it is larger.
            int rep_row = locationInfo.CurrentCellRow - locationInfo.LastElementStartRow;
            if (rep_row > locationInfo.CurrentElementSetHeight)
                locationInfo.CurrentElementSetHeight = rep_row;

            locationInfo.CurrentCellColumn = locationInfo.LastElementEndColumn;
        }

        /// <summary>
        /// Returns the largest rep count among the row's cells, at least 1. Shape cells count 0 and
        /// never raise it, and unlike RowSpan the result ignores orientation.
        /// </summary>
        private int GetMaxRepCountForRow(TableRowInfo rowInfo)
        {
            int maxCount = 1;
            foreach (TableCellInfo cellInfo in rowInfo.TableCells)
            {
                if (cellInfo.CellReps.Count > maxCount)
                {
                    maxCount = cellInfo.CellReps.Count;
                }
            }
            return maxCount;
        }

        /// <summary>
        /// Outputs a shape cell. A CSV file cannot hold drawings, so it gets a text symbol coloured
        /// with the fill colour; other formats get a floating auto shape anchored to the cell.
        /// </summary>
        private void WriteCellHeader(Cell cell, TableCellInfo cellInfo, SheetLayoutState locationInfo)
        {
            FileSaveFormat fsf = locationInfo.FileSaveFormat;
            if (fsf == FileSaveFormat.CSV)
            {
                string shapeText = string.Empty;
                AutoShapeType astType = cellInfo.AutoShapeType;
                // Only Oval has a symbol; any other shape type writes an empty string in CSV.
                switch (astType)
                {
                    case AutoShapeType.Oval:
                        string circle = char.ConvertFromUtf32(0x25CF);
                        shapeText = circle;
                        break;
                }

                cell.PutValue(shapeText);
                Style s = cell.GetStyle();
                s.Font.Color = System.Drawing.Color.FromName(cellInfo.ShapeFillColour);
                cell.SetStyle(s);
            }
            else
            {
                ShapeCollection ss = cell.Worksheet.Shapes;
                AutoShapeType ast = cellInfo.AutoShapeType;
                // The cast converts by numeric value, so each local AutoShapeType member must
                // share its number with the matching Aspose member. The shape is anchored at the
                // cell's row and column with small offsets and a fixed size. FreeFloating keeps it
                // from moving or resizing with the cells.
                Shape shape = ss.AddAutoShape((Aspose.Cells.Drawing.AutoShapeType)ast, cell.Row, 1, cell.Column, 5, 10, 5);
                shape.FillFormat.ForeColor = System.Drawing.Color.FromName(cellInfo.ShapeFillColour);
                shape.LineFormat.BackColor = System.Drawing.Color.FromName(cellInfo.ShapeLineColour);
                shape.Placement = PlacementType.FreeFloating;
                cell.PutValue("0");
            }
        }

        /// <summary>
        /// Styles one table cell, layering settings so the later ones win: row colours, then cell
        /// colours; row wrapping, then cell wrapping; and Rotate90 last, which overrides alignment
        /// and wrapping.
        /// </summary>
        private void BeginCell(Cell cell, TableCellInfo tableCellInfo, TableRowInfo rowInfo, GroupTableInfo groupTableInfo, bool drawEdges, SheetLayoutState locationInfo)
        {
            Style cellStyle = cell.GetStyle();
            cellStyle.Pattern = BackgroundType.Solid;
            cellStyle.Font.IsBold = rowInfo.IsBold;
            cellStyle.VerticalAlignment = TextAlignmentType.Center;
            if (rowInfo.BackColour != null)
                cellStyle.ForegroundColor = System.Drawing.Color.FromName(rowInfo.BackColour);

            if (rowInfo.ForeColour != null)
                cellStyle.Font.Color = System.Drawing.Color.FromName(rowInfo.ForeColour);

            // Header rows take the column's header alignment and all other rows take its body
            // alignment.
            if (rowInfo.IsHeader)
                cellStyle.HorizontalAlignment = HelperUtilities.GetTextAlignment(tableCellInfo.ColumnInfo.HeaderTextAlignment);
            else
                cellStyle.HorizontalAlignment = HelperUtilities.GetTextAlignment(tableCellInfo.ColumnInfo.BodyTextAlignment);
            if (rowInfo.IsTextWrapped.HasValue)
                cellStyle.IsTextWrapped = rowInfo.IsTextWrapped.Value;
            if (tableCellInfo.BackColour != null)
                cellStyle.ForegroundColor = System.Drawing.Color.FromName(tableCellInfo.BackColour);
            if (tableCellInfo.ForeColour != null)
                cellStyle.Font.Color = System.Drawing.Color.FromName(tableCellInfo.ForeColour);
            if (tableCellInfo.IsTextWrapped.HasValue)
                cellStyle.IsTextWrapped = tableCellInfo.IsTextWrapped.Value;
            if (tableCellInfo.Rotate90)
            {
                cellStyle.RotationAngle = 90;
                cellStyle.VerticalAlignment = TextAlignmentType.Bottom;
                cellStyle.HorizontalAlignment = TextAlignmentType.Center;
                cellStyle.IsTextWrapped = false;

                // The row of a rotated cell is registered in the layout state through
                // AddUniqueColumn.
                locationInfo.AddUniqueColumn(cell.Row);
            }

            // The style is stored before edges are drawn, because DrawCellEdges reads the cell's
            // style back. In the reverse order this SetStyle would overwrite the borders.
            cell.SetStyle(cellStyle);

            if (drawEdges)
                this.DrawCellEdges(cell, tableCellInfo, groupTableInfo, rowInfo);
        }

        /// <summary>
        /// Adds thin borders from the row's flags and then from the column's. Both steps only add
        /// lines, so a column without LeftBorder cannot remove a left border the row already set,
        /// as on header cells with their full box.
        /// </summary>
        private void DrawCellEdges(Cell cell, TableCellInfo tableCellInfo, GroupTableInfo groupTableInfo, TableRowInfo rowInfo)
        {
            Style cellStyle = cell.GetStyle();

            if (rowInfo.BorderType.HasFlag(BorderType.TopBorder))
                cellStyle.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
            if (rowInfo.BorderType.HasFlag(BorderType.BottomBorder))
                cellStyle.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
            if (rowInfo.BorderType.HasFlag(BorderType.RightBorder))
                cellStyle.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
            if (rowInfo.BorderType.HasFlag(BorderType.LeftBorder))
                cellStyle.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;

            if (tableCellInfo.ColumnInfo.BorderType.HasFlag(BorderType.TopBorder))
                cellStyle.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;
            if (tableCellInfo.ColumnInfo.BorderType.HasFlag(BorderType.BottomBorder))
                cellStyle.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;

            if (tableCellInfo.ColumnInfo.BorderType.HasFlag(BorderType.LeftBorder))
            {
                // A column that spans several cells vertically gets its left edge only on its
                // first cell (Offset); a single-cell column, or the horizontal layout, draws it on
                // every cell. Offset counts from the table's first column, so the table's start
                // column is added before comparing.
                if (tableCellInfo.ColumnInfo.CellCount == 1 || cell.Column == (this.groupTableStartColumn + tableCellInfo.ColumnInfo.Offset) || groupTableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    cellStyle.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
            }

            if (tableCellInfo.ColumnInfo.BorderType.HasFlag(BorderType.RightBorder))
            {
                // Same rule for the right edge: with vertical reps only the last cell of the
                // column, at Offset + CellCount - 1, takes it. For example, Offset 2 and CellCount
                // 3 put the right edge on table column 4 alone.
                if (tableCellInfo.ColumnInfo.CellCount == 1 || cell.Column == (this.groupTableStartColumn + tableCellInfo.ColumnInfo.Offset + tableCellInfo.ColumnInfo.CellCount - 1) || groupTableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    cellStyle.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
            }

            cell.SetStyle(cellStyle);
        }
        #endregion
    }
}
