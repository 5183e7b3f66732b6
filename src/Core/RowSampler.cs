/*
 * Orders a block's cells row by row, choosing between the forward walk and its reversed mirror
 * from the range's row and column deltas.
 */
using System.Collections.Generic;
using NormeRex.Layout.Sampling.Models;


namespace Core
{
    internal sealed class RowSampler : LayoutSampler
    {
        protected override IEnumerable<IGridPosition> SelectCells(GridSize layout, Range<IGridPosition> bounds)
        {
            var distance = RangeExtensions.RangeDistance(bounds);
            if (distance != null)
            {
                var (rowDelta, columnDelta) = distance;
                // Reverse for (0, 0), (2, 3) or (-1, 1); forward for (-1, 0), (2, -1) or a null
                // distance.
                if ((rowDelta >= 0 && columnDelta >= 0) || (rowDelta < 0 && columnDelta > 0)) return SelectReverse(layout, bounds);
            }
            return SelectForward(layout, bounds);
        }

        protected override IEnumerable<IGridPosition> SelectForward(GridSize layout, Range<IGridPosition> bounds)
        {
            return IterateWhile(bounds.Start.Row, row => row <= bounds.End.Row, row =>
            {
                // The start row begins at bounds.Start.Column, and every later row begins at
                // column 0.
                var start = GetStartIfWithin(row, bounds.Start.Row, bounds.Start.Column);
                return IterateWhile(start, column => IsInBounds(new WellPosition(row, column), bounds.End, layout.Width), column => YieldCoordinate(row, column));
            });
        }
    }
}
