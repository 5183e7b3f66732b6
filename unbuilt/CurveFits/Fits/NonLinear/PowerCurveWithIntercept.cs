/*
 * Fits y = a·x^b + c to the data through the NonLinear base class. It reports the three fitted
 * values as Amplitude, Exponent and Intercept, each with its standard deviation.
 */
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    public class PowerCurveWithIntercept : CurveFits.NonLinear
    {
        public PowerCurveWithIntercept(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        public override void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations)
        {
            // Each entry pairs a short symbol with a descriptive name. The indices follow
            // CurveCalculator's order: a, b, c.
            FitParameters = new FitParameters
            {
                new FitParameter("a", "Amplitude", curve.Parameters[0], parameterStandardDeviations[0]),
                new FitParameter("b", "Exponent", curve.Parameters[1], parameterStandardDeviations[1]),
                new FitParameter("c", "Intercept", curve.Parameters[2], parameterStandardDeviations[2])
            };
        }

        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator()
                : base(3)
            {
                // With every parameter at zero, the starting curve is flat. ValueAt gives 0·x^0 +
                // 0 = 0 for any x.
                base.Parameters[0] = 0.0;
                base.Parameters[1] = 0.0;
                base.Parameters[2] = 0.0;
            }

            public override double ValueAt(double x)
            {
                return Parameters[0] * Math.Pow(x, Parameters[1]) + Parameters[2];
            }

            public override double SlopeAt(double x)
            {
                // This is the derivative of ValueAt. The intercept c drops out, and the exponent
                // falls by one.
                return Parameters[0] * Parameters[1] * Math.Pow(x, Parameters[1] - 1);
            }
        }
    }
}
