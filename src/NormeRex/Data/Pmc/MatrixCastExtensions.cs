namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// Views of a matrix as its one- or two-dimensional form.
    /// </summary>
    public static class MatrixCastExtensions
    {
        /// <summary>
        /// The matrix as a 1D matrix, or null when it is not one.
        /// </summary>
        public static Matrix1D<T> As1D<T>(this IMatrix<T> matrix) => matrix as Matrix1D<T>;

        /// <summary>
        /// The matrix as a 2D matrix, or null when it is not one.
        /// </summary>
        public static Matrix2D<T> As2D<T>(this IMatrix<T> matrix) => matrix as Matrix2D<T>;
    }
}
