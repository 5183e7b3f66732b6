/*
 * Stores an ordered list of two-dimensional positions and exposes it through the untyped IMatrix
 * interface with the XY data type. The constructor appends positions in the order the sequence
 * yields them, and the untyped indexer passes lookups to MatrixExtensions.GetPosition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines a serie of data to represent 2-dimension kinetic.
    /// </summary>
    [Serializable]
    public class Matrix2D<T> : List<Position2D<T>>, IMatrix<T>, IMatrix
    {
        public Matrix2D(IEnumerable<Position2D<T>> e)
        {
            foreach (var position in e)
                Add(position);
        }

        #region Implementation of IMatrix
        public MatrixDataType DataType => MatrixDataType.XY;
        public int NumPositions => Count;
        /// <summary>
        /// The projection is lazy, so it reflects the list's contents at enumeration time rather
        /// than at the call.
        /// </summary>
        public IEnumerable<IPosition> AsEnumerable() => this.Select(position => position);
        #endregion

        #region Implementation of IMatrix
        IPosition IMatrix.this[int index] => MatrixExtensions.GetPosition<Matrix2D<T>, Position2D<T>>(this, index);
        #endregion
    }
}
