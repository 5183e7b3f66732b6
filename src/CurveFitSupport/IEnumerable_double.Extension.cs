/*
 * Adds a ToDenseVector extension that turns a sequence of doubles into an array and passes it to
 * Vector.Create.
 */
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFitSupport {
    internal static class VectorExtensions {
        internal static DenseVector<double> ToDenseVector(this IEnumerable<double> values) => Vector.Create(values.ToArray());
    }
}
