/*
 * Yields header locations down column zero without end. It starts a fixed number of rows below the
 * block and moves down by one row plus a gap at each step.
 */
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class VerticalHeaderCellEnumerator : IHeaderCellEnumerator
    {
        private int DataStartRowOffset { get; }

        private int TransitionalOffset { get; }

        public int CurrentRow { get; private set; }

        public VerticalHeaderCellEnumerator(int dataStartRowOffset, int transitionalOffset)
        {
            DataStartRowOffset = dataStartRowOffset;
            TransitionalOffset = transitionalOffset;
        }

        public IEnumerable<CellLocation> Enumerate(int row)
        {
            CurrentRow = row + DataStartRowOffset;

            while (true)
            {
                yield return new CellLocation(CurrentRow, 0);
                // With offset 0 and gap 2 starting at row 5, the rows are 5, 8 and 11. When the
                // consumer stops, CurrentRow is the row whose label failed.
                CurrentRow += TransitionalOffset + 1;
            }
        }
    }
}
