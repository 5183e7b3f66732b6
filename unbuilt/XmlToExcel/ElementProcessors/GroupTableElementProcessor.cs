/*
 * Reads a group table element from XML into a GroupTableInfo model, then writes that model to an
 * Aspose.Cells worksheet. Parsing runs in a fixed order: table properties first, then columns
 * sized from the header or first row, then header and body rows whose cells link to those columns
 * by position. A cell may hold several replicated values ("reps"), which are laid out across
 * adjacent columns or down extra rows depending on RepOrientation. Rendering shares a cursor
 * through ExportContext: each written row advances CurrentCellRow and resets CurrentCellColumn to
 * LastElementEndColumn. A final pass sets column widths, draws the closing border and moves
 * LastElementEndColumn past the table for the next element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using XmlToExcel.ObjectModel;
using Aspose.Cells;
using Aspose.Cells.Drawing;
using System.Drawing;
using AutoShapeType = XmlToExcel.ObjectModel.AutoShapeType;

namespace XmlToExcel.ElementProcessors
{
    /// <summary>
    /// Converts group table nodes and renders them, placing each table to the right of the previous
    /// element at the row where the export cursor stands.
    /// </summary>
    internal class GroupTableElementProcessor : BaseElementProcessor
    {
        /// <summary>
        /// Element and attribute names read from the XML; COLUMNWIDTH, COLUMNAUTOFIT and ROTATE90
        /// are looked up with EXCELNAMESPACEURI, while the colour, border, alignment and shape
        /// names are read without a namespace.
        /// </summary>
        private const string HEADER = "Header";
        private const string COLUMN = "Col";
        /// <summary>
        /// Child element of a cell; each occurrence is one replicated value with its own optional
        /// colours.
        /// </summary>
        private const string COLUMNTREPLICATE = "Rep";
        private const string ROW = "Row";
        private const string BACKCOLOUR = "BackColour";
        private const string FORECOLOUR = "ForeColour";
        private const string COLUMNWIDTH = "ColumnWidth";
        private const string COLUMNAUTOFIT = "AutoFit";
        private const string BORDERRIGHT = "BorderRight";
        private const string BORDERLEFT = "BorderLeft";
        private const string ALIGNMENTHEADER = "AlignmentHeader";
        private const string ALIGNMENTBODY = "AlignmentBody";
        private const string SHAPE = "Shape";
        private const string SHAPETYPE = "Type";
        private const string SHAPEFILLCOLOUR = "FillColour";
        private const string SHAPELINECOLOUR = "LineColour";
        private const string GROUPSEPARATORSTYLE = "GroupSeparatorStyle";
        private const string REPORIENTATION = "RepOrientation";
        protected const string ROTATE90 = "Rotate90";

        /// <summary>
        /// Shared and group-table properties are read before the columns because column parsing
        /// checks RepOrientation against MergeColumns, and the columns are built before the rows
        /// because every row cell is linked to table.Columns by index.
        /// </summary>
        internal override ElementInfo GetElementFromXmlNode(XmlNode xmlNode)
        {
            HelperUtilities.ValidateNotNull(xmlNode, "xmlNode");

            // The node must carry the ID attribute; the indexer returns null when it is absent and
            // reading Value then throws.
            GroupTableInfo groupTableInfo = new GroupTableInfo(xmlNode.Attributes[ID].Value);

            ReadSharedElementProperties(xmlNode, groupTableInfo);
            ReadGroupTableProperties(xmlNode, groupTableInfo);
            groupTableInfo.Columns.AddRange(this.GetTableColumnInfoFromXmlNode(xmlNode, groupTableInfo));

            TableRowInfo tableHeader = null;
            List<TableRowInfo> tableRows = new List<TableRowInfo>();

            XmlNode headerNode = xmlNode.SelectSingleNode(HEADER);
            if (headerNode != null)
            {
                // It is acceptable to not provide a table header
                tableHeader = GetTableRowFromXmlNode(groupTableInfo, headerNode);
                // Header height is optional and is applied only when the attribute is present;
                // otherwise the worksheet keeps its row height.
                if (headerNode.Attributes[ROWHEIGHT, EXCELNAMESPACEURI] != null)
                    tableHeader.Height = HelperUtilities.TryParseNumericValue(headerNode.Attributes[ROWHEIGHT, EXCELNAMESPACEURI].Value);

                // These header settings are fixed by code and cannot be changed from the XML:
                // bold, wrapped text, and top and bottom borders.
                tableHeader.IsBold = true;
                tableHeader.IsHeader = true;
                tableHeader.IsTextWrapped = true;
                tableHeader.BorderType = BorderType.BottomBorder | BorderType.TopBorder;
            }

            // Each Row child becomes one body row, in document order.
            foreach (XmlNode row in xmlNode.SelectNodes(ROW))
            {
                // It is acceptable to have a snapshot with no rows
                tableRows.Add(GetTableRowFromXmlNode(groupTableInfo, row));
            }

            // With no header, the first body row takes over the top border so that the table is
            // still closed at the top.
            if (tableRows.Count > 0)
            {
                if (headerNode == null)
                    tableRows[0].BorderType |= BorderType.TopBorder;
            }

            groupTableInfo.HeaderRow = tableHeader;
            groupTableInfo.Rows.AddRange(tableRows);

            return groupTableInfo;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws on a name that is not in the enum; when an
        /// attribute is absent, the value set by GroupTableInfo stays.
        /// </summary>
        private void ReadGroupTableProperties(XmlNode xmlNode, GroupTableInfo element)
        {
            if (xmlNode.Attributes[GROUPSEPARATORSTYLE] != null)
                element.LineStyle = (GroupTableLineStyle)Enum.Parse(typeof(GroupTableLineStyle), xmlNode.Attributes[GROUPSEPARATORSTYLE].Value);

            if (xmlNode.Attributes[REPORIENTATION] != null)
                element.RepOrientation = (GroupTableRepOrientation)Enum.Parse(typeof(GroupTableRepOrientation), xmlNode.Attributes[REPORIENTATION].Value);
        }

        /// <summary>
        /// Column count comes from the header's child count, or from the first Row's when there is
        /// no header. Alignment, merge, autofit and border settings come only from header cells.
        /// Widths can also come from row cells. CellCount becomes the largest rep count seen in
        /// that column across all rows, and Offset is the running sum of CellCounts.
        /// </summary>
        private List<TableColumnInfo> GetTableColumnInfoFromXmlNode(XmlNode xmlNode, GroupTableInfo element)
        {
            List<TableColumnInfo> results = new List<TableColumnInfo>();
            int maxCols = 0;

            XmlNode headerNode = xmlNode.SelectSingleNode(HEADER);
            if (headerNode != null)
            {
                maxCols = headerNode.ChildNodes.Count;
            }
            else
            {
                XmlNode rowNode = xmlNode.SelectSingleNode(ROW);
                if (rowNode != null)
                    maxCols = rowNode.ChildNodes.Count;
            }

            // With neither a header nor any row cells, the table has no columns and every later
            // step sees an empty list.
            if (maxCols == 0)
                return results; // First count all nodes and create a list of TableColumnInfo objects

            for (int i = 0; i < maxCols; i++)
            {
                TableColumnInfo tableColumnInfo = new TableColumnInfo();
                results.Add(tableColumnInfo);
            }

            // Get column properties from headers
            if (headerNode != null)
            {
                // Header child i configures column i, so header cells must be in the same order as
                // the row cells.
                for (int i = 0; i < headerNode.ChildNodes.Count; i++)
                {
                    if (headerNode.ChildNodes[i].Attributes[COLUMNWIDTH, EXCELNAMESPACEURI] != null)
                    {
                        results[i].ColumnWidth = HelperUtilities.TryParseNumericValue(headerNode.ChildNodes[i].Attributes[COLUMNWIDTH, EXCELNAMESPACEURI].Value);
                    }

                    if (headerNode.ChildNodes[i].Attributes[COLUMNAUTOFIT, EXCELNAMESPACEURI] != null)
                    {
                        // Boolean.Parse accepts "true" or "false" in any case and throws on
                        // anything else.
                        results[i].Autofit = Boolean.Parse(headerNode.ChildNodes[i].Attributes[COLUMNAUTOFIT, EXCELNAMESPACEURI].Value);
                    }

                    if (headerNode.ChildNodes[i].Attributes[ALIGNMENTHEADER] != null)
                        results[i].HeaderTextAlignment = (GroupTableTextAlignment)Enum.Parse(typeof(GroupTableTextAlignment), headerNode.ChildNodes[i].Attributes[ALIGNMENTHEADER].Value);

                    if (headerNode.ChildNodes[i].Attributes[ALIGNMENTBODY] != null)
                        results[i].BodyTextAlignment = (GroupTableTextAlignment)Enum.Parse(typeof(GroupTableTextAlignment), headerNode.ChildNodes[i].Attributes[ALIGNMENTBODY].Value);


                    if (headerNode.ChildNodes[i].Attributes[MERGECOLUMNS, EXCELNAMESPACEURI] != null)
                    {
                        // Int32.Parse throws on non-numeric text. A merge wider than one column is
                        // rejected for horizontal reps, because there each column already spreads
                        // across CellCount cells.
                        results[i].MergeColumns = Int32.Parse(headerNode.ChildNodes[i].Attributes[MERGECOLUMNS, EXCELNAMESPACEURI].Value);
                        if (results[i].MergeColumns > 1 && element.RepOrientation == GroupTableRepOrientation.Horizontal)
                            throw new NotSupportedException("MergeColumns cannot be used with RepOrientation Horizontal.");
                    }

                    // Borders default to on; only an explicit false in BorderLeft or BorderRight
                    // turns a side off.
                    bool borders = true;
                    if (headerNode.ChildNodes[i].Attributes[BORDERLEFT] != null)
                        borders = Boolean.Parse(headerNode.ChildNodes[i].Attributes[BORDERLEFT].Value);
                    if (borders)
                        results[i].BorderType |= Aspose.Cells.BorderType.LeftBorder;

                    borders = true;
                    if (headerNode.ChildNodes[i].Attributes[BORDERRIGHT] != null)
                        borders = Boolean.Parse(headerNode.ChildNodes[i].Attributes[BORDERRIGHT].Value);
                    if (borders)
                        results[i].BorderType |= Aspose.Cells.BorderType.RightBorder;
                }

                for (int i = 0; i < results.Count - 1; i++)
                {
                    if (!results[i].BorderType.HasFlag(BorderType.RightBorder))
                        results[i + 1].BorderType &= BorderType.RightBorder;
                    if (!results[i + 1].BorderType.HasFlag(BorderType.LeftBorder))
                        results[i].BorderType &= BorderType.LeftBorder;
                }
            }

            // Get column width and rep count
            foreach (XmlNode rowNode in xmlNode.SelectNodes(ROW))
            {
                for (int i = 0; i < rowNode.ChildNodes.Count; i++)
                {
                    // Get the width value of a single row
                    if (rowNode.ChildNodes[i].Attributes[COLUMNWIDTH, EXCELNAMESPACEURI] != null)
                    {
                        // A width on a row cell overrides the header's width, and the last row
                        // that sets one wins.
                        results[i].ColumnWidth = HelperUtilities.TryParseNumericValue(rowNode.ChildNodes[i].Attributes[COLUMNWIDTH, EXCELNAMESPACEURI].Value);
                    }

                    // Get the repeating value of the cell, based on the child nodes
                    int currentRepCount = 1;
                    XmlNodeList repNodes = rowNode.ChildNodes[i].SelectNodes(COLUMNTREPLICATE);
                    if (repNodes != null && repNodes.Count > 0)
                        currentRepCount = repNodes.Count;

                    // Only the widest row sets the column's cell count. For example, reps of 1, 3
                    // and 2 in the same column over three rows give CellCount 3.
                    if (currentRepCount > results[i].CellCount)
                    {
                        results[i].CellCount = currentRepCount;
                    }
                }
            }

            // Set the offset for each column
            int colCounter = 0;
            foreach (TableColumnInfo column in results)
            {
                column.Offset = colCounter;
                colCounter += column.CellCount;
            }

            return results;
        }

        /// <summary>
        /// Cell i of the row is bound to column i. RowSpan records how many worksheet rows this
        /// model row will occupy.
        /// </summary>
        private TableRowInfo GetTableRowFromXmlNode(GroupTableInfo table, XmlNode xmlRow)
        {
            TableRowInfo tableRow = new TableRowInfo(null, null, null);
            for (int i = 0; i < xmlRow.ChildNodes.Count; i++)
            {
                TableCellInfo currentCell = GetTableCellFromXmlNode(xmlRow.ChildNodes[i]);
                currentCell.ColumnInfo = table.Columns[i];
                tableRow.TableCells.Add(currentCell);
            }

            // BackColour
            if (xmlRow.Attributes[BACKCOLOUR] != null)
                tableRow.BackColour = xmlRow.Attributes[BACKCOLOUR].Value;

            // ForeColour
            if (xmlRow.Attributes[FORECOLOUR] != null)
                tableRow.ForeColour = xmlRow.Attributes[FORECOLOUR].Value;

            /* --- Fixes for repeated snapshot ---*/
            int rowSpan = 1;
            // In vertical mode the row is as tall as its cell with the most reps, and never less
            // than one. For example, cells with 1, 3 and 2 reps give RowSpan 3. Shape cells have
            // no reps and so add nothing. In horizontal mode RowSpan stays at 1.
            if(table.RepOrientation == GroupTableRepOrientation.Vertical)
            {
                // Fix rows that are repeated vertically
                int cellSpan = 1; 
                foreach (TableCellInfo cell in tableRow.TableCells)
                {
                    if (cell.CellReps.Count > cellSpan)
                        cellSpan = cell.CellReps.Count;
                }
                rowSpan = cellSpan;
            }

            tableRow.RowSpan = rowSpan;

            return tableRow;
        }

        /// <summary>
        /// A Shape child turns the cell into a shape cell with an empty CellReps list. Otherwise
        /// the cell is text and gets at least one rep, which the renderer relies on when it reads
        /// CellReps[0].
        /// </summary>
        private TableCellInfo GetTableCellFromXmlNode(XmlNode xmlCell)
        {
            TableCellInfo tableCell = new TableCellInfo();

            XmlNode shapeNode = xmlCell.SelectSingleNode(SHAPE);
            if (shapeNode != null)
            {
                tableCell.TableColumnType = TableColumnType.Shape;
                if (shapeNode.Attributes[SHAPETYPE] != null)
                    tableCell.AutoShapeType = (AutoShapeType)Enum.Parse(typeof(AutoShapeType), shapeNode.Attributes[SHAPETYPE].Value);
                if (shapeNode.Attributes[SHAPEFILLCOLOUR] != null)
                    tableCell.ShapeFillColour = shapeNode.Attributes[SHAPEFILLCOLOUR].Value;
                if (shapeNode.Attributes[SHAPELINECOLOUR] != null)
                    tableCell.ShapeLineColour = shapeNode.Attributes[SHAPELINECOLOUR].Value;
            }
            else
            {
                // Without Rep children, the single rep holds the whole InnerText of the cell node,
                // including text of any descendants.
                tableCell.TableColumnType = TableColumnType.Text;

                XmlNodeList repNodes = xmlCell.SelectNodes(COLUMNTREPLICATE);
                if (repNodes == null || repNodes.Count == 0)
                {
                    // No Replication
                    tableCell.CellReps.Add(new TableCellRepInfo(xmlCell.InnerText));
                }
                else
                {
                    // With Replication
                    int counter = 0;
                    // Each Rep becomes one rep in document order, carrying its own optional back
                    // and fore colours, which are layered over the cell's colours when it is
                    // rendered.
                    foreach (XmlNode repNode in repNodes)
                    {
                        TableCellRepInfo currentRepCount = new TableCellRepInfo(repNode.InnerText);
                        if (repNode.Attributes[BACKCOLOUR] != null)
                            currentRepCount.BackColour = repNode.Attributes[BACKCOLOUR].Value;

                        if (repNode.Attributes[FORECOLOUR] != null)
                            currentRepCount.ForeColour = repNode.Attributes[FORECOLOUR].Value;

                        tableCell.CellReps.Add(currentRepCount);
                        counter++;
                    }
                }
            }

            // Rotation is read with the namespace; colour attributes on the cell itself are read
            // without it.
            if (xmlCell.Attributes[ROTATE90, EXCELNAMESPACEURI] != null)
                tableCell.Rotate90 = Boolean.Parse(xmlCell.Attributes[ROTATE90, EXCELNAMESPACEURI].Value);

            if (xmlCell.Attributes[BACKCOLOUR] != null)
                tableCell.BackColour = xmlCell.Attributes[BACKCOLOUR].Value;

            if (xmlCell.Attributes[FORECOLOUR] != null)
                tableCell.ForeColour = xmlCell.Attributes[FORECOLOUR].Value;

            return tableCell;
        }

        /// <summary>
        /// The table starts at the column where the previous element ended and at the current row.
        /// The header is written first, then each body row, and SetTableProperties must run last
        /// because it reads the row cursor left after the final row.
        /// </summary>
        internal override void GenerateOutputElement(Worksheet worksheet, ExportContext exportContext, ElementInfo elementInfo)
        {
            HelperUtilities.ValidateNotNull(worksheet, "worksheet");
            HelperUtilities.ValidateNotNull(exportContext, "exportContext");
            HelperUtilities.ValidateNotNull(elementInfo, "elementInfo");

            // Reset the column counter to the end of the last element
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;

            // Update the last Element Start Row
            exportContext.LastElementStartRow = exportContext.CurrentCellRow;

            GroupTableInfo groupTableInfo = (GroupTableInfo)elementInfo;

            if (groupTableInfo.HeaderRow != null)
            {
                // Apply the header row height
                if (groupTableInfo.HeaderRow.Height.HasValue)
                    worksheet.Cells.Rows[exportContext.CurrentCellRow].Height = groupTableInfo.HeaderRow.Height.Value;

                GenerateTableRow(worksheet, exportContext, groupTableInfo.HeaderRow, groupTableInfo);
            }

            foreach (TableRowInfo rowInfo in groupTableInfo.Rows)
            {
                GenerateTableRow(worksheet, exportContext, rowInfo, groupTableInfo);
                // Separators are drawn only in vertical mode, where one model row may fill several
                // worksheet rows; the line marks where each group ends.
                if (groupTableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                    AddSeperatorBorder(worksheet, exportContext, groupTableInfo);
            }

            // Set the group table column widths and offsets
            SetTableProperties(worksheet, exportContext, groupTableInfo);
        }

        /// <summary>
        /// Measures the table width by moving the column cursor across all columns, using the same
        /// increment rule as SetTableProperties. It then draws a bottom border on the row just
        /// above the cursor, which is the last worksheet row written, and restores the cursor. For
        /// example, vertical columns with MergeColumns 2 and 1 give a width of 3.
        /// </summary>
        private void AddSeperatorBorder(Worksheet worksheet, ExportContext exportContext, GroupTableInfo tableInfo)
        {
            // A line style of None leaves the cells untouched; Dotted gives a dotted border, and
            // every other style gives a thin one.
            if (tableInfo.LineStyle == GroupTableLineStyle.None) return;

            CellBorderType lineStyle = CellBorderType.Thin;
            if (tableInfo.LineStyle == GroupTableLineStyle.Dotted)
                lineStyle = CellBorderType.Dotted;

            int columnIncrement;
            // First move the column counter to the end of the table
            foreach (TableColumnInfo col in tableInfo.Columns)
            {
                columnIncrement = 1;
                // Horizontal columns span CellCount cells; vertical columns span their merge
                // width, or one cell otherwise.
                if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    columnIncrement = col.CellCount;
                else if (col.MergeColumns > 1)
                    columnIncrement = col.MergeColumns;

                exportContext.CurrentCellColumn += columnIncrement;
            }
            // Now set the border on the last row
            for (int i = exportContext.LastElementEndColumn; i < exportContext.CurrentCellColumn; i++)
            {
                Cell currentCell = worksheet.Cells[exportContext.CurrentCellRow - 1, i];
                Style currentStyle = currentCell.GetStyle();
                currentStyle.Borders[BorderType.BottomBorder].LineStyle = lineStyle;
                currentCell.SetStyle(currentStyle);
            }

            // The cursor goes back to the table's first column so that the next row starts at the
            // left edge.
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
        }

        /// <summary>
        /// Walks the columns once to register autofit columns and set widths, draws a thin bottom
        /// border under the last row, then publishes the table's right edge and height to the
        /// context. Merged columns get neither a width nor autofit.
        /// </summary>
        private void SetTableProperties(Worksheet worksheet, ExportContext exportContext, GroupTableInfo tableInfo)
        {
            // Set the columns offset and width properties
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
            int columnIncrement;
            foreach (TableColumnInfo column in tableInfo.Columns)
            {
                if (column.Autofit && column.MergeColumns == 1)
                {
                    // In horizontal mode each rep occupies its own worksheet column, so every one
                    // of the CellCount columns is registered for autofit or given the width.
                    if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    {
                        // Add the individual columns but do not set the width
                        for (int i = 0; i < column.CellCount; i++)
                        {
                            exportContext.AddAutoFitColumn(exportContext.CurrentCellColumn + i);
                        }
                    }
                    else
                    {
                        exportContext.AddAutoFitColumn(exportContext.CurrentCellColumn);
                    }
                }

                columnIncrement = 1;
                if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    columnIncrement = column.CellCount;
                else if (column.MergeColumns > 1)
                    columnIncrement = column.MergeColumns;

                if (column.ColumnWidth.HasValue && column.MergeColumns == 1)
                {
                    if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                    {
                        // Repeat the column width as necessary
                        for (int i = 0; i < column.CellCount; i++)
                        {
                            worksheet.Cells.Columns[exportContext.CurrentCellColumn + i].Width = column.ColumnWidth.Value;
                        }
                    }
                    else
                    {
                        worksheet.Cells.Columns[exportContext.CurrentCellColumn].Width = column.ColumnWidth.Value;
                    }
                }

                exportContext.CurrentCellColumn += columnIncrement;
            }

            // Apply borders on the last row
            for (int i = exportContext.LastElementEndColumn; i < exportContext.CurrentCellColumn; i++)
            {
                Cell currentCell = worksheet.Cells[exportContext.CurrentCellRow - 1, i];
                Style currentCellStyle = currentCell.GetStyle();
                currentCellStyle.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;
                currentCell.SetStyle(currentCellStyle);
            }

            // Update the LastElementEndColumn
            exportContext.LastElementEndColumn = exportContext.CurrentCellColumn;

            // Calculate the height of this element set and compare it to the last

            int currentElementHeight = exportContext.CurrentCellRow - exportContext.LastElementStartRow;

            if (currentElementHeight > exportContext.CurrentElementSetHeight)
                exportContext.CurrentElementSetHeight = currentElementHeight;

            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
        }

        /// <summary>
        /// Writes one model row from the table's left edge, handling each cell in one of three
        /// ways: a column with a single cell, a header over a multi-rep column, or body reps
        /// written across or down. Afterwards the row cursor advances by one, or by the largest rep
        /// count for vertical body rows, and the column cursor returns to the left edge.
        /// </summary>
        private void GenerateTableRow(Worksheet worksheet, ExportContext exportContext, TableRowInfo tableRowInfo, GroupTableInfo tableInfo)
        {
            int rowOffset = 1;
            // The header always takes a single worksheet row, even in vertical mode.
            if (tableInfo.RepOrientation == GroupTableRepOrientation.Vertical && !tableRowInfo.IsHeader)
                rowOffset = GetColumnSpan(tableRowInfo);

            foreach (TableCellInfo cellInfo in tableRowInfo.TableCells)
            {
                // CellCount 1 means no row in the table has more than one rep in this column.
                if(cellInfo.ColumnInfo.CellCount == 1)
                {
                    #region Single reps
                    //Single Cell printing

                    // Extract and save the current cell
                    Cell currentCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn];

                    // Update the Back and Fore colour of the cell depending on the reps
                    if (cellInfo.CellReps.Count > 0 && !String.IsNullOrEmpty(cellInfo.CellReps[0].BackColour))
                        cellInfo.BackColour = cellInfo.CellReps[0].BackColour;

                    if (cellInfo.CellReps.Count > 0 && !String.IsNullOrEmpty(cellInfo.CellReps[0].ForeColour))
                        cellInfo.ForeColour = cellInfo.CellReps[0].ForeColour;

                    // Style the cell
                    SetCellStyle(currentCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);

                    // Add borders
                    SetCellBorder(currentCell, cellInfo, tableInfo, tableRowInfo);

                    // Add the text to the cell
                    if(cellInfo.TableColumnType == TableColumnType.Text)
                        SetCellContent(currentCell, cellInfo.CellReps[0].Value);
                    else
                        SetCellContent(currentCell, cellInfo, exportContext);

                    int colIncrement = 1;
                    // A header over a merged column styles every covered cell first, so that fill
                    // and borders reach across the merged area.
                    if (tableRowInfo.IsHeader && cellInfo.ColumnInfo.MergeColumns > 1)
                    {
                        // Merge columns - header only at this stage
                        for (int i = 1; i < cellInfo.ColumnInfo.MergeColumns; i++)
                        {
                            Cell newCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn + i];
                            SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                        }
                        worksheet.Cells.Merge(currentCell.Row, currentCell.Column, 1, cellInfo.ColumnInfo.MergeColumns);
                        colIncrement = cellInfo.ColumnInfo.MergeColumns;
                    }
                    else if (tableInfo.RepOrientation == GroupTableRepOrientation.Vertical && (tableRowInfo.RowSpan > 1 || cellInfo.ColumnInfo.MergeColumns > 1) && !tableRowInfo.IsHeader)
                    {
                        // Bring down element downwards if the reps are repeated downwards
                        for (int i = 1; i < tableRowInfo.RowSpan; i++)
                        {
                            Cell newCell = worksheet.Cells[exportContext.CurrentCellRow + i, exportContext.CurrentCellColumn];
                            SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                        }

                        int columnSpan = cellInfo.ColumnInfo.MergeColumns;

                        for (int i = 1; i < cellInfo.ColumnInfo.MergeColumns; i++)
                        {
                            Cell newCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn + i];
                            SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                        }

                        worksheet.Cells.Merge(currentCell.Row, currentCell.Column, tableRowInfo.RowSpan, columnSpan);
                        colIncrement = columnSpan;
                    }

                    exportContext.CurrentCellColumn += colIncrement;
                    #endregion
                }
                else
                {
                    // Multiple reps
                    if (tableRowInfo.IsHeader)
                    {
                        // Only the header should have merged cells
                        Cell currentCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn];

                        int columnIncrement = 1;

                        if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                        {
                            for (int i = 0; i < cellInfo.ColumnInfo.CellCount; i++)
                            {
                                Cell newCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn + i];
                                SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                            }
                            worksheet.Cells.Merge(currentCell.Row, currentCell.Column, 1, cellInfo.ColumnInfo.CellCount);
                            columnIncrement = cellInfo.ColumnInfo.CellCount;
                        }
                        else if (cellInfo.ColumnInfo.MergeColumns > 1)
                        {
                            for (int i = 0; i < cellInfo.ColumnInfo.MergeColumns; i++)
                            {
                                Cell newCell = worksheet.Cells[exportContext.CurrentCellRow, exportContext.CurrentCellColumn + i];
                                SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                            }
                            worksheet.Cells.Merge(currentCell.Row, currentCell.Column, 1, cellInfo.ColumnInfo.MergeColumns);
                            columnIncrement = cellInfo.ColumnInfo.MergeColumns;
                        }
                        else
                        {
                            SetCellStyle(currentCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                        }

                        SetCellContent(currentCell, cellInfo.CellReps[0].Value);
                        exportContext.CurrentCellColumn += columnIncrement;
                    }
                    else
                    {
                        // Replicate
                        int rowNumber = 0;
                        int maxRepCount;

                        if (tableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                            maxRepCount = tableRowInfo.RowSpan;
                        else
                            maxRepCount = cellInfo.ColumnInfo.CellCount;

                        for (int i = 0; i < maxRepCount; i++)
                        {
                            string cellValue = String.Empty;

                            if (i < cellInfo.CellReps.Count)
                                cellValue = cellInfo.CellReps[i].Value;
                            
                            string cellForeColour;
                            string cellBackColour;

                            if (i < cellInfo.CellReps.Count)
                            {
                                cellBackColour = cellInfo.CellReps[i].BackColour;
                                cellForeColour = cellInfo.CellReps[i].ForeColour;
                            }
                            else
                            {
                                cellBackColour = null;
                                cellForeColour = null;
                            }

                            Cell currentCell = worksheet.Cells[exportContext.CurrentCellRow + rowNumber, exportContext.CurrentCellColumn];
                            SetCellContent(currentCell, cellValue);

                            // The cell's own colours are saved before a rep's colours are laid
                            // over them and are put back after styling, so one rep's colours never
                            // carry over to the next rep.
                            string origRowInfoForeColour = cellInfo.BackColour;
                            string origRowInfoBackColour = cellInfo.ForeColour;
                            if(cellBackColour != null)
                                cellInfo.BackColour = cellBackColour;
                            if(cellForeColour != null)
                                cellInfo.ForeColour = cellForeColour;

                            SetCellStyle(currentCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);

                            // A merged vertical column merges each rep row across MergeColumns
                            // cells, styling the extra cells so the borders line up.
                            if (cellInfo.ColumnInfo.MergeColumns > 1)
                            {
                                // Merge cells and apply borders on other cells
                                for (int j = 1; j < cellInfo.ColumnInfo.MergeColumns; j++)
                                {
                                    Cell newCell = worksheet.Cells[exportContext.CurrentCellRow + rowNumber, exportContext.CurrentCellColumn + j];
                                    SetCellStyle(newCell, cellInfo, tableRowInfo, tableInfo, true, exportContext);
                                }

                                worksheet.Cells.Merge(currentCell.Row, currentCell.Column, 1, cellInfo.ColumnInfo.MergeColumns);
                            }

                            cellInfo.BackColour = origRowInfoForeColour;
                            cellInfo.ForeColour = origRowInfoBackColour;

                            // Horizontal reps step the shared column cursor; vertical reps step
                            // only the local row offset and leave the row cursor for the end of
                            // the row.
                            if (tableInfo.RepOrientation == GroupTableRepOrientation.Horizontal)
                                exportContext.CurrentCellColumn += 1;
                            else
                                rowNumber++;
                        }

                        // After a vertical column's reps are written, the cursor moves past the
                        // column's merge width.
                        if (tableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                            exportContext.CurrentCellColumn += cellInfo.ColumnInfo.MergeColumns;
                    }

                }
            }

            // Adjust the cursor
            exportContext.CurrentCellRow += rowOffset;
            // Every row starts again at the table's left edge.
            exportContext.CurrentCellColumn = exportContext.LastElementEndColumn;
        }

        /// <summary>
        /// Returns the largest rep count among the row's cells, and at least 1; this matches the
        /// RowSpan computed during parsing for vertical tables.
        /// </summary>
        private int GetColumnSpan(TableRowInfo tableRowInfo)
        {
            int colReps = 1;
            foreach (TableCellInfo cell in tableRowInfo.TableCells)
            {
                if (cell.CellReps.Count > colReps)
                    colReps = cell.CellReps.Count;
            }
            return colReps;
        }
        
        /// <summary>
        /// A null value writes nothing. Text that the helper parses as a number is stored as a
        /// double so that the spreadsheet treats it as numeric. When the helper sets its empty
        /// flag, an empty string is written; any other text is stored as it is.
        /// </summary>
        private void SetCellContent(Cell currentCell, string cellValue)
        {
            if (cellValue != null)
            {
                bool putEmptyValue;
                double value;

                if (HelperUtilities.TryParseNumericValue(cellValue, out value, out putEmptyValue) && !putEmptyValue)
                    currentCell.PutValue(value);
                else if (putEmptyValue)
                    currentCell.PutValue(string.Empty);
                else
                    currentCell.PutValue(cellValue);
            }
        }

        /// <summary>
        /// Shape cells either become a coloured character in the HTML shapes-as-text format or get
        /// a floating auto shape drawn over the cell.
        /// </summary>
        private void SetCellContent(Cell currentCell, TableCellInfo cell, ExportContext exportContext)
        {
            // This handles the replacement of auto shapes
            if (exportContext.FileSaveFormat == FileSaveFormat.Html_ShapesAsText)
            {
                string cellValue = String.Empty;
                // Only Oval has a character mapping; any other shape type writes empty text that
                // still carries the fill colour as its font colour.
                switch (cell.AutoShapeType)
                {
                    case AutoShapeType.Oval:
                        cellValue = Char.ConvertFromUtf32(0x25CF); // Big black dot
                        break;
                }
                currentCell.PutValue(cellValue);
                Style currentStyle = currentCell.GetStyle();
                currentStyle.Font.Color = Color.FromName(cell.ShapeFillColour);
                currentCell.SetStyle(currentStyle);
            }
            else
            {
                // The shape is anchored at the cell with small offsets and a fixed 16 by 16 size,
                // and it is filled and outlined with colours looked up by name.
                Shape shape = currentCell.Worksheet.Shapes.AddAutoShape(cell.AutoShapeType, currentCell.Row, 2, currentCell.Column, 2, 16, 16);
                shape.FillFormat.ForeColor = Color.FromName(cell.ShapeFillColour);
                shape.LineFormat.BackColor = Color.FromName(cell.ShapeLineColour);
                // Free floating keeps the shape from moving or resizing when the rows and columns
                // around it change.
                shape.Placement = PlacementType.FreeFloating;

                // Include a tiny space to minimise flow on
                currentCell.PutValue("   "); 
            }
        }

        /// <summary>
        /// Layers styles in order: fixed defaults, then row settings, then column alignment, then
        /// the cell's own settings, so each cell colour or wrap setting overrides the row's.
        /// Rotation overrides alignment and wrapping last. Passing true also applies the borders.
        /// </summary>
        private void SetCellStyle(Cell cell, TableCellInfo cellInfo, TableRowInfo rowInfo, GroupTableInfo tableInfo, bool setCellBorder, ExportContext exportContext)
        {
            Style cellStyle = cell.GetStyle();
            // A solid pattern is what makes ForegroundColor show as the cell fill.
            cellStyle.Pattern = BackgroundType.Solid;
            cellStyle.Font.IsBold = rowInfo.IsBold;
            cellStyle.VerticalAlignment = TextAlignmentType.Top;
            
            // Apply Row style
            if(rowInfo.BackColour != null)
                cellStyle.ForegroundColor = Color.FromName(rowInfo.BackColour);

            if (rowInfo.ForeColour != null)
                cellStyle.Font.Color = Color.FromName(rowInfo.ForeColour);

            // Header rows use the column's header alignment; body rows use its body alignment.
            if (rowInfo.IsHeader)
                cellStyle.HorizontalAlignment = HelperUtilities.GetTextAlignment(cellInfo.ColumnInfo.HeaderTextAlignment);
            else
                cellStyle.HorizontalAlignment = HelperUtilities.GetTextAlignment(cellInfo.ColumnInfo.BodyTextAlignment);

            if (rowInfo.IsTextWrapped.HasValue)
                cellStyle.IsTextWrapped = rowInfo.IsTextWrapped.Value;

            // Apply cell style
            if (cellInfo.BackColour != null)
                cellStyle.ForegroundColor = Color.FromName(cellInfo.BackColour);

            if (cellInfo.ForeColour != null)
                cellStyle.Font.Color = Color.FromName(cellInfo.ForeColour);

            if (cellInfo.IsTextWrapped.HasValue)
                cellStyle.IsTextWrapped = cellInfo.IsTextWrapped.Value;

            // Rotated text is bottom-aligned, centred and unwrapped, and its row is registered for
            // autofit so the rotated text has room.
            if (cellInfo.Rotate90)
            {
                cellStyle.RotationAngle = 90;
                cellStyle.VerticalAlignment = TextAlignmentType.Bottom;
                cellStyle.HorizontalAlignment = TextAlignmentType.Center;
                cellStyle.IsTextWrapped = false;
                exportContext.AddAutoFitRow(cell.Row);
            }

            cell.SetStyle(cellStyle);

            if (setCellBorder)
                SetCellBorder(cell, cellInfo, tableInfo, rowInfo);
        }

        /// <summary>
        /// Row border flags apply to every cell in the row. A column's left and right flags apply
        /// only at the outer edges of a horizontally replicated column, so the boundaries between
        /// its rep cells stay unbordered; single-cell and vertical columns get both sides. Borders
        /// are only ever added, never cleared.
        /// </summary>
        private void SetCellBorder(Cell cell, TableCellInfo cellInfo, GroupTableInfo tableInfo, TableRowInfo rowInfo)
        {
            Style cellStyle = cell.GetStyle();
            if (rowInfo.BorderType.HasFlag(Aspose.Cells.BorderType.BottomBorder))
                cellStyle.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;

            if (rowInfo.BorderType.HasFlag(Aspose.Cells.BorderType.TopBorder))
                cellStyle.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;

            if (rowInfo.BorderType.HasFlag(Aspose.Cells.BorderType.LeftBorder))
                cellStyle.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;

            if (rowInfo.BorderType.HasFlag(Aspose.Cells.BorderType.RightBorder))
                cellStyle.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;

            if (cellInfo.ColumnInfo.BorderType.HasFlag(Aspose.Cells.BorderType.BottomBorder))
                cellStyle.Borders[BorderType.BottomBorder].LineStyle = CellBorderType.Thin;

            if (cellInfo.ColumnInfo.BorderType.HasFlag(Aspose.Cells.BorderType.TopBorder))
                cellStyle.Borders[BorderType.TopBorder].LineStyle = CellBorderType.Thin;

            if (cellInfo.ColumnInfo.BorderType.HasFlag(Aspose.Cells.BorderType.LeftBorder))
            {
                // For example, with Offset 2 and CellCount 3, the left border is drawn only where
                // cell.Column is 2 and the right border only where it is 4.
                if (cellInfo.ColumnInfo.CellCount == 1 || 
                    cell.Column == cellInfo.ColumnInfo.Offset || 
                    tableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                    cellStyle.Borders[BorderType.LeftBorder].LineStyle = CellBorderType.Thin;
            }

            if (cellInfo.ColumnInfo.BorderType.HasFlag(Aspose.Cells.BorderType.RightBorder))
            {
                if (cellInfo.ColumnInfo.CellCount == 1 || 
                    cell.Column == cellInfo.ColumnInfo.Offset + cellInfo.ColumnInfo.CellCount - 1 || 
                    tableInfo.RepOrientation == GroupTableRepOrientation.Vertical)
                    cellStyle.Borders[BorderType.RightBorder].LineStyle = CellBorderType.Thin;
            }

            cell.SetStyle(cellStyle);
        }
    }
}
