/*
 * Overrides the four corner-specific sampling hooks of RangeSampler3, each as three nested walks:
 * a row walk over the range, a column walk stepping 1, and an offset generator bounded by
 * range.End.Row. The overrides differ only in the direction helpers they pick and in the sign
 * applied to the offset.
 */
using System.Collections.Generic;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
    internal class RangeSampler2 : RangeSampler3
    {
        /// <summary>
        /// The ascending generator is paired with index + offset, so positions move away from the
        /// starting index as offsets grow.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleUpperLeft(Range<IGridPosition> range, int length) =>
            IterateRowsDown(range, length, index =>
                IterateColumnsRight(range, 1, step =>
                    GenerateOffsetsAscending(length, index, range.End.Row, offset => new WellPosition(index + offset, step))));

        /// <summary>
        /// Same as SampleLowerRight except that columns go through IterateColumnsRight rather than
        /// IterateColumnsLeft.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleCentered(Range<IGridPosition> range, int length) =>
            IterateRowsUp(range, length, index =>
                IterateColumnsRight(range, 1, step =>
                    GenerateOffsetsDescending(length, index, range.End.Row, offset => new WellPosition(index - offset, step))));

        /// <summary>
        /// The descending generator is paired with index - offset; with index 5 and offset 2 the
        /// position gets 3.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleLowerRight(Range<IGridPosition> range, int length) =>
            IterateRowsUp(range, length, index =>
                IterateColumnsLeft(range, 1, step =>
                    GenerateOffsetsDescending(length, index, range.End.Row, offset => new WellPosition(index - offset, step))));

        /// <summary>
        /// Mirrors SampleUpperLeft but walks columns with IterateColumnsLeft.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleDefault(Range<IGridPosition> range, int length) =>
            IterateRowsDown(range, length, index =>
                IterateColumnsLeft(range, 1, step =>
                    GenerateOffsetsAscending(length, index, range.End.Row, offset => new WellPosition(index + offset, step))));
    }
}
