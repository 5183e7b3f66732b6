// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;

namespace Aspose.Cells
{
    /// <summary>
    /// A rectangle of cells, zero-based and inclusive at both ends.
    /// </summary>
    public struct CellArea
    {
        public int StartRow;
        public int EndRow;
        public int StartColumn;
        public int EndColumn;

        public static CellArea CreateCellArea(int startRow, int startColumn, int endRow, int endColumn)
        {
            return new CellArea { StartRow = startRow, StartColumn = startColumn, EndRow = endRow, EndColumn = endColumn };
        }

        /// <summary>
        /// Builds an area from two A1 references ("B2", "$B$2"); a reference of letters only ("$B")
        /// means the whole column, one of digits only ("$3") the whole row.
        /// </summary>
        public static CellArea CreateCellArea(string startCellName, string endCellName)
        {
            CellsHelper.ParseReference(startCellName, out int startRow, out int startColumn);
            CellsHelper.ParseReference(endCellName, out int endRow, out int endColumn);
            var area = new CellArea
            {
                StartRow = startRow < 0 ? 0 : startRow,
                StartColumn = startColumn < 0 ? 0 : startColumn,
                EndRow = endRow < 0 ? CellsHelper.MaxRowIndex : endRow,
                EndColumn = endColumn < 0 ? CellsHelper.MaxColumnIndex : endColumn,
            };
            if (area.EndRow < area.StartRow)
            {
                int t = area.EndRow; area.EndRow = area.StartRow; area.StartRow = t;
            }

            if (area.EndColumn < area.StartColumn)
            {
                int t = area.EndColumn; area.EndColumn = area.StartColumn; area.StartColumn = t;
            }

            return area;
        }

        public override string ToString()
        {
            return CellsHelper.CellIndexToName(StartRow, StartColumn) + ":" + CellsHelper.CellIndexToName(EndRow, EndColumn);
        }
    }
}
