// Stand-in for the outside numerics library (Extreme.Mathematics.Calculus), handing the numerical work on to MathNet.Numerics.
using System;
using MathNet.Numerics;

namespace Extreme.Mathematics.Calculus
{
    /// <summary>
    /// Derivatives of functions known only by their values.
    /// </summary>
    internal static class NumericalDerivative
    {
        public static double At(Func<double, double> function, double x) => Differentiate.FirstDerivative(function, x);
    }
}
