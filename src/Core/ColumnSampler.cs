/*
 * Orders a block's cells column by column: SelectCells picks a direction from the range's deltas,
 * and SelectForward nests two IterateWhile loops, with columns outside and rows inside.
 */
using System.Collections.Generic;
using NormeRex.Layout.Sampling.Models;


namespace Core
{
    internal sealed class ColumnSampler : LayoutSampler
    {
        protected override IEnumerable<IGridPosition> SelectCells(GridSize layout, Range<IGridPosition> bounds)
        {
            var distance = RangeExtensions.RangeDistance(bounds);
            if (distance != null)
            {
                var (rowDelta, columnDelta) = distance;
                // Forward runs when rowDelta is negative, or is zero with columnDelta at most
                // zero, e.g. (0, -2); (0, 1) or a null distance goes through SelectReverse.
                if (rowDelta <= 0 && (columnDelta <= 0 || rowDelta < 0)) return SelectForward(layout, bounds);
            }
            return SelectReverse(layout, bounds);
        }

        protected override IEnumerable<IGridPosition> SelectForward(GridSize layout, Range<IGridPosition> bounds)
        {
            var origin = new WellPosition(bounds.End.Column, bounds.End.Row);
            return IterateWhile(bounds.Start.Column, column => column <= bounds.End.Column, column =>
            {
                var start = GetStartIfWithin(column, bounds.Start.Column, bounds.Start.Row);
                return IterateWhile(start, row => IsInBounds(new WellPosition(column, row), origin, layout.Height), row => YieldCoordinate(row, column));
            });
        }
    }
}
