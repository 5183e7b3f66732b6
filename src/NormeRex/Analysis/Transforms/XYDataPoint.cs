/*
 * Holds one fixed two-dimensional sample whose generic IDataPoint value is Y, along with its index
 * and used and flagged states that together decide whether the point can be used in calculations.
 */
using System;

namespace NormeRex.Analysis.Transforms
{
    public class XYDataPoint : IDataPoint
    {
        private readonly int _index;
        private readonly double _x;
        private readonly double _y;
        private readonly bool _isUsed;
        private readonly bool _isFlagged;

        public XYDataPoint(int index, double x, double y, bool isUsed = true, bool isFlagged = false)
        {
            _index = index;
            _x = x;
            _y = y;
            _isUsed = isUsed;
            _isFlagged = isFlagged;
        }

        /// <summary>
        /// Since the point cannot be changed, excluding it means building a copy with the same
        /// index, coordinates and flag but IsUsed set to false.
        /// </summary>
        public static XYDataPoint AsUnused(XYDataPoint point)
        {
            return new XYDataPoint(point.Index, point.X, point.Y, false, point.IsFlagged);
        }

        public int Index => _index;
        public double X => _x;
        public double Y => _y;
        public bool IsUsed => _isUsed;
        public bool IsFlagged => _isFlagged;
        /// <summary>
        /// True only when the point is used and not flagged; for example, a used point that is
        /// flagged gives false.
        /// </summary>
        public bool IsCalculable => !IsFlagged && IsUsed;
        public double Value => Y;
    }
}
