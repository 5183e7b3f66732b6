/*
 * Holds one three-dimensional sample whose generic IDataPoint value is Z; its coordinates, index
 * and flag are fixed, but whether it is used can be switched later on the same instance.
 */
using System;

namespace NormeRex.Analysis.Transforms
{
    public class XYZDataPoint : IDataPoint
    {
        private readonly int _index;
        private readonly double _x;
        private readonly double _y;
        private readonly double _z;
        private bool _isUsed;
        private readonly bool _isFlagged;
        
        public XYZDataPoint(int index, double x, double y, double z, bool isUsed = true, bool isFlagged = false)
        {
            _index = index;
            _x = x;
            _y = y;
            _z = z;
            // The used state is set through the property, the same path that later changes take.
            IsUsed = isUsed;
            _isFlagged = isFlagged;
        }

        public int Index => _index;
        public double X => _x;
        public double Y => _y;
        public double Z => _z;
        /// <summary>
        /// Unlike the other fields, this one can be changed after construction, so the point can be
        /// excluded or included again in place.
        /// </summary>
        public bool IsUsed 
        { 
            get => _isUsed; 
            set => _isUsed = value; 
        }
        public bool IsFlagged => _isFlagged;

        public double Value => Z;
    }
}
