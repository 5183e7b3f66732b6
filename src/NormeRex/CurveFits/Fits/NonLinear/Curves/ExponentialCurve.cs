/*
 * Fits y = a + e^(b·x), where a is an additive intercept and b the exponent rate, and supplies the
 * analytic slope. Both parameters start at 0 unless they are passed in, which makes the starting
 * curve the constant 1.
 */
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class ExponentialCurve : NonLinearCurveBase
    {
        public ExponentialCurve() : base(new ExponentialModel())
        {
        }

        public ExponentialCurve(double intercept, double b)
            : base(new ExponentialModel
                   {
                       Parameters =
                       {
                               [0] = intercept,
                               [1] = b
                       }
                   })
        {
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                // The names stay in step with Parameters[0] (the intercept) and Parameters[1] (b).
                var coefficients = CoefficientArrayFactory.CreateArray(2);
                coefficients[0] = new Coefficient("a", "Intercept");
                coefficients[1] = new Coefficient("b");

                return coefficients;
            }
        }

        private class ExponentialModel : NonlinearCurve
        {
            public ExponentialModel() : base(2)
            {
                this.Parameters[0] = 0.0;
                this.Parameters[1] = 0.0;
            }

            /// <summary>
            ///     Calculates the value of the exponential curve at the specified point.
            /// </summary>
            public override double ValueAt(double x)
            {
                var intercept = this.Parameters[0];
                var b = this.Parameters[1];

                // For example, with a = 2, b = 0.5 and x = 2 the result is 2 + e^1 ≈ 4.718.
                return intercept + Math.Exp(b * x);
            }

            public override double SlopeAt(double x)
            {
                var intercept = this.Parameters[0];
                var b = this.Parameters[1];

                // The intercept is constant, so only the derivative of e^(b·x) remains; at b = 0
                // the slope is 0 everywhere.
                return b * Math.Exp(b * x);
            }
        }
    }
}
