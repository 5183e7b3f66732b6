using System;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Indicates where a <see cref="IPosition"/> is located within a parent object.
    /// </summary>
    public class DataPointReference : MarshalByRefObject, IEquatable<DataPointReference>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointReference"/> class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="matrix"></param>
        public DataPointReference(int container, int matrix) : this(container, matrix, -1, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointReference"/> class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="matrix"></param>
        /// <param name="position"></param>
        public DataPointReference(int container, int matrix, int position) : this(container, matrix, position, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointReference"/> class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="matrix"></param>
        /// <param name="position"></param>
        /// <param name="point"></param>
        public DataPointReference(int container, int matrix, int position, int point)
        {
            Container = container;
            Matrix = matrix;
            Position = position;
            Point = point;
        }

        /// <summary>
        /// Gets the container index.
        /// </summary>
        public int Container
        {
            get;
        }

        /// <summary>
        /// Gets the matrix index.
        /// </summary>
        public int Matrix
        {
            get;
        }

        /// <summary>
        /// Gets the position index.
        /// </summary>
        public int Position
        {
            get;
        }

        /// <summary>
        /// Gets the point index.
        /// </summary>
        public int Point
        {
            get;
        }

        /// <summary>
        /// Gets whether this instance points to a point. If <c>true</c>, then the address is pointing
        /// to a point of the <see cref="Position"/>.
        /// </summary>
        public bool IsPoint => Point >= 0;

        /// <summary>
        /// Gets whether this instance points to a position. If <c>true</c>, then the address is pointing
        /// to a location of the <see cref="Matrix"/>.
        /// </summary>
        public bool IsPosition => Point < 0;

        /// <summary>
        /// Gets whether this instance points to a matrix. If <c>true</c>, then the address is pointing
        /// to a container.
        /// </summary>
        public bool IsMatrix => Position < 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointReference"/> class from the
        /// specified <paramref name="matrixAddress"/>.
        /// </summary>
        /// <param name="matrixAddress">The original matrix address.</param>
        /// <param name="zPositionIndex">The position index.</param>
        /// <param name="zPointIndex">The point index.</param>
        /// <returns></returns>
        public static DataPointReference FromMatrix(DataPointReference matrixAddress, int zPositionIndex, int zPointIndex)
        {
            // Only the container and matrix indices are kept from the source address; any position
            // or point it held is replaced.
            return new DataPointReference(matrixAddress.Container, matrixAddress.Matrix, zPositionIndex, zPointIndex);
        }

        #region Implementation of IEquatable<DataPointReference>
        public bool Equals(DataPointReference other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            return Container == other.Container && Matrix == other.Matrix && Position == other.Position && Point == other.Point;
        }
        #endregion

        #region Overrides of Object
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;

            // The exact runtime type must match, so an instance of a derived type never equals a
            // base instance even with equal indices.
            return obj.GetType() != GetType() ? false : Equals(obj as DataPointReference);
        }
        #endregion

        #region Overrides of Object

        /// <summary>
        /// This combines the same four fields that Equals compares, so equal references always hash
        /// alike.
        /// </summary>
        public override int GetHashCode() => ((Container * 397 ^ Matrix) * 397 ^ Position) * 397 ^ Point;

        #endregion
    }
}
