using NormeRex.Data.Xml;

namespace NormeRex.Data.MatrixTransform
{
    /// <summary>
    /// Represents a matrix with a specific matrix type.
    /// </summary>
    /// <typeparam name="T"> The type of the matrix. </typeparam>
    public class TypedTransformMatrix<T>
    {
        /// <summary>
        /// Holds the matrix as given, with no copy, so later changes to a mutable matrix show
        /// through this wrapper.
        /// </summary>
        private readonly T matrix;
        /// <summary>
        /// The type is fixed when the wrapper is created, for example from a transform's output
        /// type list, and is not checked against the matrix itself.
        /// </summary>
        private readonly MatrixType matrixType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypedTransformMatrix{T}" /> class.
        /// </summary>
        /// <param name="matrix"> The matrix. </param>
        /// <param name="matrixType"> Type of the matrix. </param>
        public TypedTransformMatrix(T matrix, MatrixType matrixType)
        {
            this.matrix = matrix;
            this.matrixType = matrixType;
        }

        /// <summary>
        /// Gets the matrix.
        /// </summary>
        public T Matrix => this.matrix;

        /// <summary>
        /// Gets the type of the matrix.
        /// </summary>
        public MatrixType MatrixType => this.matrixType;
    }
}
