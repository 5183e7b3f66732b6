/*
 * Holds grid dimensions and derives them from a start/end range of positions. Also defines Range,
 * an immutable start/end pair.
 */
using System;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
    internal sealed class GridSize
    {
        public GridSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public static GridSize FromRange(Range<IGridPosition> range)
        {
            // The extent is inclusive and order-independent, so columns 2 and 5 in either order
            // give width 4.
            int width = Math.Abs(range.Start.Column - range.End.Column) + 1;
            int height = Math.Abs(range.Start.Row - range.End.Row) + 1;
            return new GridSize(width, height);
        }
    }
}

namespace NormeRex.Layout.Sampling.Models
{
    public sealed class Range<T>
    {
        public Range(T start, T end)
        {
            Start = start;
            End = end;
        }

        public T Start { get; }
        public T End { get; }
    }
}
