/*
 * Yields header cell locations along one row, from a fixed start column rightwards without end.
 * The row is recorded so callers can later read where parsing stopped.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class HorizontalHeaderCellEnumerator : IHeaderCellEnumerator
    {
        private int DataStartColumnOffset { get; }

        public int CurrentRow { get; private set; }

        public HorizontalHeaderCellEnumerator(int dataStartColumnOffset)
        {
            DataStartColumnOffset = dataStartColumnOffset;
        }

        public IEnumerable<CellLocation> Enumerate(int row)
        {
            var columnStartLocation = DataStartColumnOffset;
            CurrentRow = row;

            // The sequence never ends, so the consumer must stop at the first cell that fails to
            // parse.
            while (true)
            {
                yield return new CellLocation(row, columnStartLocation);
                columnStartLocation++;
            }
        }
    }
}
