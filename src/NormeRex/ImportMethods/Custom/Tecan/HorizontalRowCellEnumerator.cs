/*
 * For one position header, produces an endless run of cell pairs moving right along the columns.
 * The Y value comes from the header's own row. The X value comes from a separate row, placed
 * either relative to the header or relative to a fixed data start row.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class HorizontalRowCellEnumerator : IRowCellEnumerator
    {
        private int DataStart { get; }

        private int DataColumnStart { get; }

        private int XValueRowOffset { get; }

        private bool XValueOffsetIsRelative { get; }

        public int CurrentRow { get; private set; }

        public HorizontalRowCellEnumerator(int dataStart, int dataColumnStart, int xValueRowOffset,
          bool xValueOffsetIsRelative)
        {
            DataStart = dataStart;
            DataColumnStart = dataColumnStart;
            XValueRowOffset = xValueRowOffset;
            XValueOffsetIsRelative = xValueOffsetIsRelative;
        }

        public IEnumerable<DataCell> Enumerate(PositionHeaderCell positionHeader)
        {
            var col = DataColumnStart;
            // In relative mode, a header at row 10 with offset 1 reads X from row 11. In absolute
            // mode, a data start of 5 with offset 1 reads X from row 6 for every header.
            var xValueRow = XValueOffsetIsRelative ? positionHeader.Location.Row + XValueRowOffset : DataStart + XValueRowOffset;
                            
            // In relative mode the X row lies past the header, so that row is reported as the last
            // row consumed.
            CurrentRow = XValueOffsetIsRelative ? xValueRow : positionHeader.Location.Row;

            while (true)
            {
                var xLocation = new CellLocation(xValueRow, col);
                var yLocation = new CellLocation(positionHeader.Location.Row, col);
                var dataCell = new DataCell(xLocation, yLocation);
                yield return dataCell;

                col++;
            }
        }
    }
}
