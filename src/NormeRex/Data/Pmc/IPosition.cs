using System.Collections.Generic;

namespace NormeRex.Data.Pmc
{
    /// <summary>
    /// A matrix consists of one or more source positions. Source positions are
    /// addressed via an enumeration, starting from 0. For each source position
    /// there can be zero or more source points.
    /// </summary>
    public interface IPosition
    {
        /// <summary>
        /// Returns the number of points in this position.
        /// </summary>
        int NumPoints { get; }

        /// <summary>
        /// Returns false if there are no source points for the current position.
        /// </summary>
        bool HasPoints { get; }

        /// <summary>
        /// Returns an enumerable.
        /// </summary>
        /// <returns>An <see cref="System.Collections.IEnumerator"/> instance allowing you to enumerate all the points in a given matrix.</returns>
        IEnumerable<PointBase> AsEnumerable();

        /// <summary>
        /// Returns the specified point.
        /// </summary>
        /// <value>The <see cref="PointBase{T}"/> of a given data type.</value>
        /// <param name="index">The index of the located point.</param>
        PointBase this[int index] { get; set; }

        /// <summary>
        /// Defines whether the current position was assigned a flag.
        /// </summary>
        /// <remarks>
        /// Position flags generally indicate data validation or quality issues.
        /// </remarks>
        bool IsFlagged { get; set; }
    }
}
