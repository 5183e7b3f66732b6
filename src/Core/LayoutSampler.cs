/*
 * Supplies the shared sampling steps: GenerateSamples hands the block's layout size and range to a
 * subclass's SelectCells, which chooses SelectForward or SelectReverse, and those build lazy
 * nested loops from IterateWhile, GetStartIfWithin and IsInBounds.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Layout.Sampling.Models;


namespace Core
{
    internal abstract class LayoutSampler : SampleAlgorithm
    {
        protected abstract IEnumerable<IGridPosition> SelectCells(GridSize layout, Range<IGridPosition> bounds);
        protected abstract IEnumerable<IGridPosition> SelectForward(GridSize layout, Range<IGridPosition> bounds);

        public override IEnumerable<IGridPosition> GenerateSamples(ISampleBlock block)
        {
            return SelectCells(block.LayoutSize, block.Range);
        }

        protected IEnumerable<IGridPosition> SelectReverse(GridSize layout, Range<IGridPosition> bounds)
        {
            // Runs the forward walk over the swapped range and reverses the result; LINQ Reverse
            // buffers the whole sequence before yielding anything.
            return SelectForward(layout, new Range<IGridPosition>(bounds.End, bounds.Start)).Reverse();
        }

        protected int GetStartIfWithin(int index, int start, int innerStart)
        {
            return (index <= start) ? innerStart : 0;
        }

        protected bool IsInBounds(IGridPosition position, IGridPosition origin, int size)
        {
            var column = position.Column;
            // Example: with origin row 3, column 5 and size 12, row 3 stops after column 5 and any
            // other row stops after column 11.
            var limit = (position.Row == origin.Row) ? origin.Column : size - 1;
            return column <= limit;
        }

        protected IEnumerable<IGridPosition> IterateWhile(int start, IntPredicate condition, PositionSelector factory)
        {
            for (var index = start; condition.Invoke(index); index++)
                foreach (var position in factory.Invoke(index)) yield return position;
        }

        protected IEnumerable<IGridPosition> YieldCoordinate(int row, int column)
        {
            yield return new WellPosition(row, column);
        }
    }
}
