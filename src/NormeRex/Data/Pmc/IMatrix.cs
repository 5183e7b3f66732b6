using System.Collections.Generic;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// A source container consists of one or more source matrices. Source matrices are
    /// addressed via an enumeration, starting from 0. For each source matrix, such as a
    /// microplate, rack, or microtiter strip, there is a corresponding independent,
    /// or independent/dependent variable (x-y) pair matrix.
    /// </summary>
    public interface IMatrix
    {
        /// <summary>
        /// The number of positions in this matrix.
        /// </summary>
        int NumPositions { get; }

        /// <summary>
        /// Returns an enumerable.
        /// </summary>
        /// <returns>An <see cref="IEnumerator{T}"/> instance allowing you to enumerate all the positions in a given matrix.</returns>
        IEnumerable<IPosition> AsEnumerable();

        /// <summary>
        /// Returns the specified position.
        /// </summary>
        /// <value>The position where each position can contain zero or more independent/dependent variable pair data points.</value>
        /// <param name="index">The index of the located position.</param>
        IPosition this[int index] { get; }

        /// <summary>
        /// Returns the value type of the data the matrix contains.
        /// </summary>
        MatrixDataType DataType { get; }
    }
}
