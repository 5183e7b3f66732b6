// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
namespace Extreme.Mathematics
{
    /// <summary>
    /// The factory for new matrices.
    /// </summary>
    public static class Matrix
    {
        /// <summary>
        /// Creates a dense matrix of the given size, all elements zero.
        /// </summary>
        public static Matrix<T> Create<T>(int rowCount, int columnCount) => new Matrix<T>(new T[rowCount, columnCount]);
    }

    /// <summary>
    /// A dense matrix of elements of type T.
    /// </summary>
    public class Matrix<T>
    {
        private readonly T[,] _values;

        internal Matrix(T[,] values)
        {
            _values = values;
        }

        public int RowCount => _values.GetLength(0);

        public int ColumnCount => _values.GetLength(1);

        public T this[int row, int column]
        {
            get => _values[row, column];
            set => _values[row, column] = value;
        }
    }
}
