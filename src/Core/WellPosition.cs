/*
 * Represents a row and column on a grid. It converts to and from a row-major linear index, gives a
 * signed offset to another position, and orders and compares positions by value.
 */
using System;
using NormeRex.Layout.Sampling.Models;

namespace Core
{
    internal interface IGridPosition
    {
        int Row { get; }

        int Column { get; }

        int ToLinearIndex(int width);

        Distance DistanceTo(IGridPosition to);
    }

    internal sealed class WellPosition : IGridPosition,
        IComparable<IGridPosition>, IEquatable<IGridPosition>
    {
        private readonly int row;
        private readonly int column;

        public WellPosition(int row, int column)
        {
            this.row = row;
            this.column = column;
        }

        public int Row => row;

        public int Column => column;

        public static WellPosition FromLinearIndex(int position, int width)
        {
            // For width 8, index 19 gives row 2 and column 3. ToLinearIndex reverses this as 2 * 8
            // + 3 = 19.
            int row = position / width;
            int column = position - (row * width);
            return new WellPosition(row, column);
        }

        public static int ToLinearIndex(IGridPosition coordinates, int width)
        {
            return coordinates.Row * width + coordinates.Column;
        }

        public Distance DistanceTo(IGridPosition to)
        {
            // The offset is this position minus the target, with the column difference passed
            // first. From (1, 4) to (3, 2), that is 2 then -2.
            return new Distance(Column - to.Column, Row - to.Row);
        }

        public int ToLinearIndex(int width)
        {
            return ToLinearIndex(this, width);
        }

        public int CompareTo(IGridPosition target)
        {
            // Row-major order: rows are compared first, then columns.
            int byRow = Row.CompareTo(target.Row);
            return byRow != 0 ? byRow : Column.CompareTo(target.Column);
        }

        public override string ToString()
        {
            return $"({Row}, {Column})";
        }

        public bool Equals(IGridPosition other)
        {
            // This routes through object equality, so only a WellPosition with the same row and
            // column is equal. Any other IGridPosition implementation is not.
            return Equals((object)other);
        }

        private bool IsEqual(WellPosition other)
        {
            return Row == other.Row && Column == other.Column;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is WellPosition c && IsEqual(c);
        }

        public override int GetHashCode()
        {
            // Equal row and column always give equal hashes, which is consistent with Equals.
            return (Row * 397) ^ Column;
        }
    }
}
