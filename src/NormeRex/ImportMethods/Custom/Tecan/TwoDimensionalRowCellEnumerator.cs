/*
 * Walks one well's grid row by row below its header. Each value cell is paired with a location
 * whose row and column are the one-based grid coordinates rather than a real worksheet cell.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class TwoDimensionalRowCellEnumerator : IRowCellEnumerator
    {
        private PlateDimensions PositionSize { get; }

        public int CurrentRow { get; private set; }

        public TwoDimensionalRowCellEnumerator(PlateDimensions positionSize)
        {
            PositionSize = positionSize;
        }

        public IEnumerable<DataCell> Enumerate(PositionHeaderCell positionHeader)
        {
            // For a 3 x 2 grid under a header at row 10, values come from rows 11 and 12, columns
            // 0 to 2. After a full pass, CurrentRow is 13.
            CurrentRow = positionHeader.Location.Row + 1;

            for (var y = 1; y <= PositionSize.Height; y++)
            {
                for (var x = 1; x <= PositionSize.Width; x++)
                {
                    var xLocation = new CellLocation(y, x);
                    var yLocation = new CellLocation(CurrentRow, x - 1);
                    yield return new DataCell(xLocation, yLocation);
                }

                CurrentRow++;
            }
        }
    }
}
