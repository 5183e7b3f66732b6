/*
 * Turns a sample block into a sequence of grid positions. GenerateSamples takes the block's range
 * and replicate count, classifies the range by the signs of its distance, and passes both to one
 * of four placement methods that subclasses implement. The protected helpers walk rows or columns
 * in either direction, asking a selector for the positions on each line. They also build bounded
 * runs of positions from a factory. The helpers are deferred iterators, so their work runs only as
 * the caller enumerates.
 */
using NormeRex.Layout.Sampling.Models;
using System.Collections.Generic;

namespace Core
{
    internal abstract class RangeSampler3 : SampleAlgorithm
    {
        protected const int UnitStep = 1;

        /// <summary>
        /// Placement hooks, one per distance case; each receives the unchanged range and group
        /// count.
        /// </summary>
        protected abstract IEnumerable<IGridPosition> SampleUpperLeft(Range<IGridPosition> range, int sampleGroupsCount);

        protected abstract IEnumerable<IGridPosition> SampleCentered(Range<IGridPosition> range, int sampleGroupsCount);

        protected abstract IEnumerable<IGridPosition> SampleLowerRight(Range<IGridPosition> range, int sampleGroupsCount);

        protected abstract IEnumerable<IGridPosition> SampleDefault(Range<IGridPosition> range, int sampleGroupsCount);

        public override IEnumerable<IGridPosition> GenerateSamples(ISampleBlock design)
        {
            return GenerateSamples(design.Range, GetReplicatesCount(design));
        }

        protected IEnumerable<IGridPosition> GenerateSamples(Range<IGridPosition> range, int sampleGroupsCount)
        {
            var step = RangeExtensions.RangeDistance(range);

            // Cases are tested in order on the two distance components. For example, (-1, -2)
            // gives upper-left and (-1, 5) gives centered, while (2, 3) gives lower-right. Mixed
            // cases such as (2, -1) and (0, -1) fall through to the default.
            RangeGenerator placement = step switch
            {
                (< 0, < 0) => SampleUpperLeft,
                (< 0, _) => SampleCentered,
                (0, >= 0) => SampleCentered,
                (> 0, > 0) => SampleLowerRight,
                _ => SampleDefault,
            };

            return placement(range, sampleGroupsCount);
        }

        /// <summary>
        /// Virtual so subclasses can supply a different group count than the block's replicate
        /// count.
        /// </summary>
        protected virtual int GetReplicatesCount(ISampleBlock design)
        {
            return design.ReplicatesCount;
        }

        /// <summary>
        /// Expects a positive step; rows are visited from start to end inclusive, increasing.
        /// </summary>
        protected IEnumerable<IGridPosition> IterateRowsDown(Range<IGridPosition> range, int step, PositionSelector selector)
        {
            for (var row = range.Start.Row; row <= range.End.Row; row += step)
            {
                foreach (var spot in selector(row))
                    yield return spot;
            }
        }

        /// <summary>
        /// Walks from the start row down to the end row inclusive, so the start row must not be
        /// below the end row or nothing is produced.
        /// </summary>
        protected IEnumerable<IGridPosition> IterateRowsUp(Range<IGridPosition> range, int step, PositionSelector selector)
        {
            for (var row = range.Start.Row; row >= range.End.Row; row -= step)
            {
                foreach (var spot in selector(row))
                    yield return spot;
            }
        }

        protected IEnumerable<IGridPosition> IterateColumnsRight(Range<IGridPosition> range, int step, PositionSelector selector)
        {
            for (var column = range.Start.Column; column <= range.End.Column; column += step)
            {
                foreach (var spot in selector(column))
                    yield return spot;
            }
        }

        protected IEnumerable<IGridPosition> IterateColumnsLeft(Range<IGridPosition> range, int step, PositionSelector selector)
        {
            for (var column = range.Start.Column; column >= range.End.Column; column -= step)
            {
                foreach (var spot in selector(column))
                    yield return spot;
            }
        }

        /// <summary>
        /// Stops at count items or once offset plus index passes limit, whichever comes first. For
        /// example, count 5, offset 8 and limit 10 yield indices 0 to 2.
        /// </summary>
        protected IEnumerable<IGridPosition> GenerateOffsetsAscending(int count, int offset, int limit, PositionFactory generator)
        {
            for (var index = 0; index < count && offset + index <= limit; index++)
            {
                yield return generator(index);
            }
        }

        /// <summary>
        /// With count 5, limit 4 and step 2, indices 0 to 2 pass the index &lt;= limit - step test,
        /// giving three positions.
        /// </summary>
        protected IEnumerable<IGridPosition> GenerateOffsetsDescending(int count, int limit, int step, PositionFactory generator)
        {
            for (var index = 0; index < count && index <= limit - step; index++)
            {
                yield return generator(index);
            }
        }
    }
}
