// Stand-in for the outside numerics library (Extreme.Mathematics.Algorithms), handing the numerical work on to MathNet.Numerics.
using System;
using MathNet.Numerics.RootFinding;

namespace Extreme.Mathematics.Algorithms
{
    /// <summary>
    /// Zeros of functions of one variable.
    /// </summary>
    internal static class RootSearch
    {
        private const double Accuracy = 1e-12;

        /// <summary>
        /// The zero of the function between the two bounds, whose values must differ in sign.
        /// </summary>
        public static double InBracket(Func<double, double> function, double lowerBound, double upperBound) =>
            Brent.FindRoot(function, lowerBound, upperBound, Accuracy, 200);

        /// <summary>
        /// A zero of the function near the guess: Newton's method from the guess, and if that does
        /// not converge, Brent's method in a bracket found by widening an interval around the
        /// guess. NaN when no zero is found.
        /// </summary>
        public static double NearGuess(Func<double, double> function, Func<double, double> derivative, double guess)
        {
            var x = guess;
            for (var i = 0; i < 100; i++)
            {
                var fx = function(x);
                if (fx == 0)
                {
                    return x;
                }

                var slope = derivative(x);
                if (slope == 0 || double.IsNaN(slope) || double.IsInfinity(slope))
                {
                    break;
                }

                var step = fx / slope;
                x -= step;
                if (double.IsNaN(x) || double.IsInfinity(x))
                {
                    break;
                }

                if (Math.Abs(step) <= Accuracy * (1 + Math.Abs(x)))
                {
                    return x;
                }
            }

            var width = Math.Max(Math.Abs(guess) * 0.01, 1e-3);
            var lower = guess - width;
            var upper = guess + width;
            for (var i = 0; i < 100; i++)
            {
                var fl = function(lower);
                var fu = function(upper);
                if (Math.Sign(fl) * Math.Sign(fu) <= 0 && !double.IsNaN(fl) && !double.IsNaN(fu))
                {
                    return Brent.TryFindRoot(function, lower, upper, Accuracy, 200, out var root) ? root : double.NaN;
                }

                width *= 1.6;
                lower = guess - width;
                upper = guess + width;
            }

            return double.NaN;
        }
    }
}
