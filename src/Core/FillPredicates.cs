/*
 * Builds a per-index predicate for a shape key that tells whether an index closes a row or column
 * of the fill. Line keys test whether the index is the last of a run as long as the layout width
 * or height. Rectangular keys first check whether the relevant dimension divides evenly by the
 * replicate count, and if not, whether the index lies within one width or height of the last
 * index. A key not in the table yields null.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    internal static class FillPredicates
    {
        private static bool IsLineEnd(
            int column,
            int size)
        {
            // For size 4, indices 3, 7 and 11 return true because (3 + 1) % 4 == 0.
            return (column + 1) % size == 0;
        }

        private static bool IsNewRowRightToLeft(
            int column,
            int lastIndex,
            GridSize layoutSize, 
            int replicates)
        {
            if (layoutSize.Height % replicates == 0)
            {
                return false;
            }
            // With lastIndex 23 and width 6, indices 17 through 23 return true, since 23 - 17 = 6
            // <= 6.
            return lastIndex - column <= layoutSize.Width;
        }

        private static bool IsNewRowBottomToTop(
            int column,
            int lastIndex,
            GridSize layoutSize, 
            int replicates)
        {
            if (layoutSize.Width % replicates == 0)
            {
                return false;
            }

            return lastIndex - column <= layoutSize.Height;
        }

        public static Func<int, bool> GetFillPredicate(
            ShapeKey shapeType, 
            GridSize layoutSize, 
            int lastIndex,
            int replicates)
        {
            // The table is rebuilt on each call, and each lambda captures this call's layoutSize,
            // lastIndex and replicates.
            var shapeTypeByNewRowMatchers = new Dictionary<ShapeKey, Func<int, bool>>
            {
                {ShapeKeys.LineHorizontal, i => IsLineEnd(i, layoutSize.Width)},
                {ShapeKeys.LineVertical, i => IsLineEnd(i, layoutSize.Height)},
                {ShapeKeys.RectangularVertical, i => IsNewRowRightToLeft(i, lastIndex, layoutSize, replicates)},
                {ShapeKeys.RectangularHorizontal, i => IsNewRowBottomToTop(i, lastIndex, layoutSize, replicates)}
            };
            // ShapeKey compares by type and direction, so a separately built key with the same
            // fields still matches. If no entry matches, value stays null and null is returned.
            shapeTypeByNewRowMatchers.TryGetValue(shapeType, out Func<int, bool> value);
            return value;
        }
    }
}
