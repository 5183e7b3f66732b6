/*
 * Supplies four sampling orders for a range of grid positions by nesting three helpers: a column
 * iterator that starts at start, a row iterator that starts at 1, and an offset generator that
 * builds each WellPosition from the current row value and a shifted column. The four overrides
 * differ only in column direction, row direction, offset order, and whether the offset is added to
 * or subtracted from the column.
 */
using Core;
using NormeRex.Layout.Sampling.Models;
using System;
using System.Collections.Generic;

namespace Core
{
    /// <summary>
    /// Each override pairs an iterator ending in Right with Ascending offsets and addition, and one
    /// ending in Left with Descending offsets and subtraction, so the shift follows the column
    /// direction.
    /// </summary>
    internal class RangeSampler : RangeSampler3
    {
        /// <summary>
        /// Columns go right and rows go down; with position 3 and offset 2 the built column is 5.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleUpperLeft(
            Range<IGridPosition> range,
            int start)
        {
            return IterateColumnsRight(
                range,
                start,
                position =>
                {
                    return IterateRowsDown(
                        range,
                        1,
                        step =>
                        {
                            // The offset generator is bounded by range.End.Column, and each offset
                            // it yields becomes one WellPosition in this row.
                            return GenerateOffsetsAscending(
                                start,
                                position,
                                range.End.Column,
                                offset => new WellPosition(
                                    step,
                                    position + offset));
                        });
                });
        }

        /// <summary>
        /// Same as SampleUpperLeft except that rows are walked with IterateRowsUp.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleCentered(
            Range<IGridPosition> range,
            int start)
        {
            return IterateColumnsRight(
                range,
                start,
                position =>
                {
                    return IterateRowsUp(
                        range,
                        1,
                        step =>
                        {
                            return GenerateOffsetsAscending(
                                start,
                                position,
                                range.End.Column,
                                offset => new WellPosition(
                                    step,
                                    position + offset));
                        });
                });
        }

        /// <summary>
        /// Columns go left and rows go up; with position 3 and offset 2 the built column is 1.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleLowerRight(
            Range<IGridPosition> range,
            int start)
        {
            return IterateColumnsLeft(
                range,
                start,
                position =>
                {
                    return IterateRowsUp(
                        range,
                        1,
                        step =>
                        {
                            // Subtracting the offset here mirrors the addition used by the Right
                            // variants.
                            return GenerateOffsetsDescending(
                                start,
                                position,
                                range.End.Column,
                                offset => new WellPosition(
                                    step,
                                    position - offset));
                        });
                });
        }

        /// <summary>
        /// Same as SampleLowerRight except that rows are walked with IterateRowsDown.
        /// </summary>
        protected override IEnumerable<IGridPosition> SampleDefault(
            Range<IGridPosition> range,
            int start)
        {
            return IterateColumnsLeft(
                range,
                start,
                position =>
                {
                    return IterateRowsDown(
                        range,
                        1,
                        step =>
                        {
                            return GenerateOffsetsDescending(
                                start,
                                position,
                                range.End.Column,
                                offset => new WellPosition(
                                    step,
                                    position - offset));
                        });
                });
        }
    }
}
