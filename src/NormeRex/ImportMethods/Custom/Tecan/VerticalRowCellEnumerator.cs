/*
 * For one well header, produces an endless run of cell pairs moving down the rows. Y comes from
 * the header's own column. X comes from a column that is either fixed or relative to the header.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class VerticalRowCellEnumerator : IRowCellEnumerator
    {
        private int XValueColumnOffset { get; }

        private bool XValueOffsetIsRelative { get; }

        private int DataRowOffset { get; }

        public int CurrentRow { get; private set; }

        public VerticalRowCellEnumerator(int xValueColumnOffset, bool xValueOffsetIsRelative, int dataRowOffset)
        {
            XValueColumnOffset = xValueColumnOffset;
            XValueOffsetIsRelative = xValueOffsetIsRelative;
            DataRowOffset = dataRowOffset;
        }

        public IEnumerable<DataCell> Enumerate(PositionHeaderCell positionHeader)
        {
            // Data starts DataRowOffset rows after the row below the header: offset 0 begins just
            // below it, and offset 2 begins three rows below.
            CurrentRow = positionHeader.Location.Row + DataRowOffset + 1;
            var xValueCol = XValueOffsetIsRelative ? positionHeader.Location.Column + XValueColumnOffset : XValueColumnOffset;

            while (true)
            {
                var xLocation = new CellLocation(CurrentRow, xValueCol);
                var yLocation = new CellLocation(CurrentRow, positionHeader.Location.Column);
                var dataCell = new DataCell(xLocation, yLocation);
                yield return dataCell;

                // CurrentRow advances only when the next cell is requested, so after the consumer
                // stops it names the row whose X cell failed.
                CurrentRow++;
            }
        }
    }
}
