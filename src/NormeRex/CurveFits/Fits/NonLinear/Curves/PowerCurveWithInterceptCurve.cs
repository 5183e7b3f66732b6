/*
 * Fits y = a·x^b + c, with amplitude, exponent and intercept in parameter slots 0, 1 and 2,
 * starting at zero unless values are given. It keeps the base class's lack of an inverse, so CalcX
 * throws NotImplementedException.
 */
using System;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class PowerCurveWithInterceptCurve : NonLinearCurveBase
    {
        public PowerCurveWithInterceptCurve() : base(new PowerCurveWithInterceptFunction())
        {
        }

        public PowerCurveWithInterceptCurve(double amplitude, double exponent, double intercept) : base(
            new PowerCurveWithInterceptFunction
            { Parameters = { [0] = amplitude, [1] = exponent, [2] = intercept } })
        {
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = new Coefficient[3];
                coefficients[0] = new Coefficient("a", "Amplitude");
                coefficients[1] = new Coefficient("b", "Exponent");
                coefficients[2] = new Coefficient("c", "Intercept");
                return coefficients;
            }
        }

        private class PowerCurveWithInterceptFunction : NonlinearCurve
        {
            public PowerCurveWithInterceptFunction() : base(3)
            {
                Parameters[0] = 0d;
                Parameters[1] = 0d;
                Parameters[2] = 0d;
            }

            public override double ValueAt(double x)
            {
                // Uses Math.Pow directly, so a negative x with a fractional exponent yields NaN.
                // Example: a 2, b 2, c 1 and x 3 give 2·9 + 1 = 19.
                return Parameters[0] * Math.Pow(x, Parameters[1]) + Parameters[2];
            }

            public override double SlopeAt(double x)
            {
                // The intercept is constant, so it drops out of the derivative; for the example
                // above the slope at x 3 is 2·2·3 = 12.
                return Parameters[0] * Parameters[1] * Math.Pow(x, Parameters[1] - 1d);
            }
        }
    }
}
