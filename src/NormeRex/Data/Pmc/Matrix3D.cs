using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Defines a serie of data to represent 3-dimension kinetic.
    /// </summary>
    [Serializable]
    public class Matrix3D<T> : List<Position3D<T>>, IMatrix<T>, IMatrix
    {
        /// <summary>
        /// Width and height are stored as given and are not checked against the number of points in
        /// each position.
        /// </summary>
        public Matrix3D(IEnumerable<Position3D<T>> e, int positionWidth, int positionHeight, string positionUnits = "")
        {
            PositionWidth = positionWidth;
            PositionHeight = positionHeight;
            PositionUnits = positionUnits;

            foreach (var position in e)
                Add(position);
        }

        #region Implementation of IMatrix<T>
        public MatrixDataType DataType => MatrixDataType.XYZ;

        /// <summary>
        /// Gets the width, as a number of points, of the plateau.
        /// </summary>
        public int PositionWidth
        {
            get;
        }

        /// <summary>
        /// Gets the height, as a number of points, of the plateau.
        /// </summary>
        public int PositionHeight
        {
            get;
        }

        /// <summary>
        /// Gets the units in which the position is expressed in.
        /// </summary>
        public string PositionUnits
        {
            get;
        }

        public int NumPositions => Count;
        public IEnumerable<IPosition> AsEnumerable() => this.Select(position => position);
        #endregion

        #region Implementation of IMatrix
        /// <summary>
        /// Explicit interface indexer; the public List indexer still returns the concrete
        /// Position3D.
        /// </summary>
        IPosition IMatrix.this[int index] => MatrixExtensions.GetPosition<Matrix3D<T>, Position3D<T>>(this, index);
        #endregion
    }
}
