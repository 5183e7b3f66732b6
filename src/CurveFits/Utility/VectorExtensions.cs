using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Utility
{
    /// <summary>
    /// Define extension methods for factoring out the conversion of objects into vector representation.  Also,
    /// do computations on ExtremeNumerics-Vector data types that couldn't be found w/other product functions.
    /// </summary>
    internal static class VectorExtensions
    {

        /// <summary>
        /// ToVector Extends IEnumerable(double) by returning an ExtremeNumerics vector.
        /// </summary>
        /// <param name="e">IEnumerable of doubles. The elements of the vector.</param>
        /// <returns>DenseVector This enumerable as an ExtremeNumerics vector type.</returns>
        public static Vector ToVector(this IEnumerable<double> e)
        {
            // The items are copied into an array first, so a lazy sequence is run only once.
            return Vector.Create(e.ToArray());
        }
    }
}
