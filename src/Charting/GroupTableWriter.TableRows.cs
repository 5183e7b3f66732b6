using Aspose.Cells;
using XmlToExcel;
using XmlToExcel.ObjectModel;

namespace Charting
{
    internal partial class GroupTableWriter
    {
        #region Constants

        private const string ID = Id;
        private const string VALUE = XmlNamespaceUri;
        private const string HEIGHT = RowHeight;
        private const string COL_SPAN = MergeColumns;

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one table row from the current cell on: a column with one cell per row gets its
        /// value (a header cell spreads over its merged columns); a column with reps writes them one
        /// under the other (horizontal orientation) or side by side (vertical orientation), empty
        /// slots styled too so the block stays rectangular. The cursor then goes down by the rows
        /// used and back to the table's left edge.
        /// </summary>
        private void WriteTableRowsToWorkSheet(Worksheet worksheet, SheetLayoutState locationInfo, TableRowInfo rowInfo, GroupTableInfo groupTableInfo)
        {
            bool stacked = groupTableInfo.RepOrientation == GroupTableRepOrientation.Horizontal;
            int rowOffset = 1;
            if (stacked && !rowInfo.IsHeader)
                rowOffset = this.GetMaxRepCountForRow(rowInfo);

            foreach (TableCellInfo cellInfo in rowInfo.TableCells)
            {
                Cell cell = worksheet.Cells[locationInfo.CurrentCellRow, locationInfo.CurrentCellColumn];
                if (cellInfo.ColumnInfo.CellCount == 1 || rowInfo.IsHeader)
                {
                    // One value: the first rep's colours stand for the cell's.
                    if (cellInfo.CellReps.Count > 0 && !string.IsNullOrEmpty(cellInfo.CellReps[0].BackColour))
                        cellInfo.BackColour = cellInfo.CellReps[0].BackColour;
                    if (cellInfo.CellReps.Count > 0 && !string.IsNullOrEmpty(cellInfo.CellReps[0].ForeColour))
                        cellInfo.ForeColour = cellInfo.CellReps[0].ForeColour;

                    this.BeginCell(cell, cellInfo, rowInfo, groupTableInfo, true, locationInfo);
                    if (cellInfo.TableColumnType == TableColumnType.Shape)
                        this.WriteCellHeader(cell, cellInfo, locationInfo);
                    else
                        this.PutCellValue(cell, cellInfo.CellReps[0].Value, cellInfo.ColumnInfo);

                    int span = 1;
                    if (rowInfo.IsHeader && !stacked && cellInfo.ColumnInfo.CellCount > 1)
                        span = cellInfo.ColumnInfo.CellCount;
                    else if (cellInfo.ColumnInfo.MergeColumns > 1)
                        span = cellInfo.ColumnInfo.MergeColumns;
                    int rows = stacked && !rowInfo.IsHeader ? rowOffset : 1;
                    if (span > 1 || rows > 1)
                    {
                        for (int r = 0; r < rows; r++)
                            for (int c = 0; c < span; c++)
                                if (r > 0 || c > 0)
                                    this.BeginCell(worksheet.Cells[cell.Row + r, cell.Column + c], cellInfo, rowInfo, groupTableInfo, true, locationInfo);
                        worksheet.Cells.Merge(cell.Row, cell.Column, rows, span);
                    }
                    locationInfo.CurrentCellColumn += span;
                }
                else
                {
                    int repCount = stacked ? rowOffset : cellInfo.ColumnInfo.CellCount;
                    for (int i = 0; i < repCount; i++)
                    {
                        TableCellRepInfo rep = i < cellInfo.CellReps.Count ? cellInfo.CellReps[i] : null;
                        Cell repCell = stacked
                            ? worksheet.Cells[locationInfo.CurrentCellRow + i, locationInfo.CurrentCellColumn]
                            : worksheet.Cells[locationInfo.CurrentCellRow, locationInfo.CurrentCellColumn + i];

                        // A rep's own colours hold for its cell only.
                        string backColour = cellInfo.BackColour;
                        string foreColour = cellInfo.ForeColour;
                        if (rep != null && rep.BackColour != null)
                            cellInfo.BackColour = rep.BackColour;
                        if (rep != null && rep.ForeColour != null)
                            cellInfo.ForeColour = rep.ForeColour;
                        this.BeginCell(repCell, cellInfo, rowInfo, groupTableInfo, true, locationInfo);
                        cellInfo.BackColour = backColour;
                        cellInfo.ForeColour = foreColour;

                        this.PutCellValue(repCell, rep != null ? rep.Value : string.Empty, cellInfo.ColumnInfo);
                    }
                    locationInfo.CurrentCellColumn += stacked ? 1 : cellInfo.ColumnInfo.CellCount;
                }
            }

            locationInfo.CurrentCellRow += rowOffset;
            locationInfo.CurrentCellColumn = locationInfo.LastElementEndColumn;
        }

        /// <summary>
        /// A number is written as a number unless its column is formatted as text; anything else
        /// as text.
        /// </summary>
        private void PutCellValue(Cell cell, string value, TableColumnInfo columnInfo)
        {
            if (value == null)
                return;
            double? number = columnInfo.FormatAsText ? null : value.TryParseNumericValue();
            if (number.HasValue)
                cell.PutValue(number.Value);
            else
                cell.PutValue(value);
        }

        #endregion
    }
}
