/*
 * Wraps the four-parameter model y = exp(a·x^c + b·x^d) − 1 in the curve base type and supplies
 * both its value and its analytic slope. Coefficients lists the names a to d in the same order as
 * the model's Parameters indices 0 to 3, so the two must be changed together.
 */
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class BoilingCurveCurve : NonLinearCurveBase
    {
        public BoilingCurveCurve() : base(new BoilingCurveModel())
        {
        }

        /// <summary>
        /// The index initializer runs after BoilingCurveModel's parameterless constructor, so these
        /// values overwrite the defaults 1, −1, 1 and 2 that it sets.
        /// </summary>
        public BoilingCurveCurve(double a, double b, double c, double d)
            : base(new BoilingCurveModel
                   {
                       Parameters =
                       {
                               [0] = a,
                               [1] = b,
                               [2] = c,
                               [3] = d
                       }
                   })
        {
        }

        /// <summary>
        /// Each get builds new Coefficient objects, and their order must stay in step with
        /// Parameters[0..3] in the model.
        /// </summary>
        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = CoefficientArrayFactory.CreateArray(4);
                coefficients[0] = new Coefficient("a");
                coefficients[1] = new Coefficient("b");
                coefficients[2] = new Coefficient("c");
                coefficients[3] = new Coefficient("d");

                return coefficients;
            }
        }

        private class BoilingCurveModel : NonlinearCurve
        {
            /// <summary>
            /// The parameters start at distinct values (a = 1, b = −1, c = 1, d = 2), so that the
            /// two terms of the exponent differ and the exponent stays bounded above.
            /// </summary>
            public BoilingCurveModel() : base(4)
            {
                this.Parameters[0] = 1.0;
                this.Parameters[1] = -1.0;
                this.Parameters[2] = 1.0;
                this.Parameters[3] = 2.0;
            }

            /// <summary>
            ///     Calculates the value of the exponential curve at the specified point.
            /// </summary>
            public override double ValueAt(double x)
            {
                var a = this.Parameters[0];
                var b = this.Parameters[1];
                var c = this.Parameters[2];
                var d = this.Parameters[3];

                // With positive c and d the curve passes through the origin, because exp(0) − 1 =
                // 0. With the defaults at x = 0.5, the exponent is 0.5 − 0.25 = 0.25 and the
                // result is e^0.25 − 1 ≈ 0.284. Math.Pow returns NaN for a negative x with a
                // non-integer exponent, so such points give NaN.
                return Math.Exp((a * Math.Pow(x, c)) + (b * Math.Pow(x, d))) - 1;
            }

            public override double SlopeAt(double x)
            {
                var a = this.Parameters[0];
                var b = this.Parameters[1];
                var c = this.Parameters[2];
                var d = this.Parameters[3];

                // By the chain rule, the derivative of the exponent, a·c·x^(c−1) + b·d·x^(d−1), is
                // multiplied by the same exponential, and the −1 from ValueAt drops out. With the
                // defaults at x = 0.5 the first factor is 1 − 1 = 0, which is where the exponent
                // peaks.
                return ((a * c * Math.Pow(x, c - 1)) +
                        (b * d * Math.Pow(x, d - 1))) *
                       Math.Exp((a * Math.Pow(x, c)) + (b * Math.Pow(x, d)));
            }
        }
    }
}
