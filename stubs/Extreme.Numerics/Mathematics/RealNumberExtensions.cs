// Stand-in for the outside numerics library (Extreme.Mathematics), handing the numerical work on to MathNet.Numerics.
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics.LinearAlgebra;
using MathNet.Numerics;

namespace Extreme.Mathematics
{
    public static class RealNumberExtensions
    {
        /// <summary>
        /// True when the two numbers agree to within a relative error of 1e-10 (or an absolute one
        /// near zero).
        /// </summary>
        public static bool AlmostEqual(this double x, double y) => Precision.AlmostEqualRelative(x, y, 1e-10);

        /// <summary>
        /// The values as a dense vector (copied).
        /// </summary>
        public static DenseVector AsVector(this IEnumerable<double> values) => Vector.Create(values.ToArray());
    }
}
