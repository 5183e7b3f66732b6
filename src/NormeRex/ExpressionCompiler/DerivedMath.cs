/*
 * Static numeric helpers that compute hyperbolic, trigonometric, logarithmic, modulo,
 * angle-conversion, error-function, factorial, F-distribution and robust-spread values. Some build
 * on System.Math, which is also imported statically, so bare PI, E and Exp refer to it. The others
 * forward to the Extreme.Mathematics and Extreme.Statistics libraries.
 */
#region

using System;
using Extreme.Mathematics;
using Extreme.Statistics;
using Extreme.Statistics.Distributions;
using Math = System.Math;
using static System.Math;

#endregion

namespace NormeRex.ExpressionCompiler
{
    public class DerivedMath
    {
        /// <summary>
        /// Multiplier that Rsd applies to Mad: a MAD of 2 gives 2.9652.
        /// </summary>
        private const double MADfactor = 1.4826;

        public static double Acosh(double x)
        {
            // For x below 1, the square root of a negative number is NaN, so the result is NaN;
            // Acosh(1) = Log(1) = 0.
            return Math.Log(x + Math.Sqrt(x * x - 1));
        }

        public static double Acoth(double x)
        {
            // Defined only for |x| > 1; at x = 1 the division by zero makes the result infinite.
            return Math.Log((x + 1) / (x - 1)) / 2;
        }

        public static double Asinh(double x)
        {
            return Math.Log(x + Math.Sqrt(x * x + 1));
        }

        public static double Atan(double x)
        {
            // Defined for every real x; the result lies between -PI/2 and PI/2.
            return Math.Atan(x);
        }

        public static double Atanh(double x)
        {
            // Defined for |x| < 1; at x = 1 the ratio 2/0 gives +Infinity.
            return Math.Log((1 + x) / (1 - x)) / 2;
        }

        public static double Coth(double x)
        {
            // At x = 0 the denominator is zero, so the result is +Infinity rather than an
            // exception.
            return (Exp(x) + Exp(-x)) / (Exp(x) - Exp(-x));
        }

        public static double Sine(double x)
        {
            return Math.Sin(x);
        }

        public static double Ln(double x)
        {
            // Uses the base overload of Math.Log with E as the base, which gives the natural
            // logarithm.
            return Math.Log(x, E);
        }

        public static double Abs(double x)
        {
            return Math.Abs(x);
        }

        public static double Mod(double number, double divisor)
        {
            // The C# % operator keeps the sign of the dividend: Mod(-7, 3) is -1, not 2.
            return number%divisor;
        }

        public static double Pi()
        {
            return PI;
        }

        public static double Radians(double x)
        {
            // Example: 180 degrees gives PI.
            return PI*x/180;
        }

        public static double Degrees(double x)
        {
            return x*(180/PI);
        }

        public static double Erf(double x)
        {
            return Extreme.Mathematics.Special.Erf(x);
        }

        public static double Erf2(double x1, double x2)
        {
            return Extreme.Mathematics.Special.Erf(x1, x2);
        }

        public static double Fact(double x)
        {
            // The cast truncates toward zero, so Fact(4.7) gives 4! = 24.
            return Extreme.Mathematics.Special.Factorial((int) x);
        }

        public static double Fdist(double value, double numerator, double denominator, bool cumulative)
        {
            var fDist = new FDistribution(numerator, denominator);

            // The non-cumulative branch returns the density, with an infinite density reported as
            // NaN.
            if (cumulative == false)
            {
                double d = fDist.ProbabilityDensityFunction(value);
                if (double.IsInfinity(d))
                {
                    return double.NaN;
                }

                return d;
            }

            else
            {
                // The cumulative branch returns the distribution function's value at value.
                return fDist.DistributionFunction(value);
            }
        }

        public static double Finv(double probability, double numerator, double denominator)
        {
            var fDist = new FDistribution(numerator, denominator);
            // Returns the value whose cumulative F probability equals probability.
            return fDist.InverseDistributionFunction(probability);
        }

        public static double Mad(double[] values)
        {
            return Stats.MedianAbsoluteDeviation(values);
        }

        public static double Rsd(double[] values)
        {
            return MADfactor*Mad(values);
        }
    }
}
