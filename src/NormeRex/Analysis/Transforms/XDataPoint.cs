/*
 * Holds one fixed one-dimensional sample, its position index and whether it is used or flagged,
 * and presents X as its generic IDataPoint value.
 */
using System;

namespace NormeRex.Analysis.Transforms
{
    public class XDataPoint : IDataPoint
    {
        private readonly int _index;
        private readonly double _x;
        private readonly bool _isUsed;
        private readonly bool _isFlagged;

        /// <summary>
        /// By default a point counts as used and unflagged.
        /// </summary>
        public XDataPoint(int index, double x, bool isUsed = true, bool isFlagged = false)
        {
            _index = index;
            _x = x;
            _isUsed = isUsed;
            _isFlagged = isFlagged;
        }

        public int Index => _index;
        public double X => _x;
        public bool IsUsed => _isUsed;
        public bool IsFlagged => _isFlagged;
        /// <summary>
        /// For a one-dimensional point the generic value is X itself.
        /// </summary>
        public double Value => X;
    }
}
