/*
 * Fits the curve y = exp(a·x^c + b·x^d) − 1 to the supplied data through the shared NonLinear base
 * class. The nested CurveCalculator supplies the starting parameters, values and slopes. After
 * fitting, StoreFitParameters copies the four fitted values and their standard deviations into
 * named FitParameters.
 */
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    public class BoilingCurve : CurveFits.NonLinear
    {
        public BoilingCurve(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        /// <summary>
        /// Indices 0 to 3 follow the order of the parameters in CurveCalculator (a, b, c, d). The
        /// standard-deviation vector must use the same order.
        /// </summary>
        public override void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
            {
                new FitParameter("a","a", curve.Parameters[0], parameterStandardDeviations[0]),
                new FitParameter("b", "b", curve.Parameters[1], parameterStandardDeviations[1]),
                new FitParameter("c", "c", curve.Parameters[2], parameterStandardDeviations[2]),
                new FitParameter("d", "d", curve.Parameters[3], parameterStandardDeviations[3])
            };
        }

        class CurveCalculator : NonlinearCurve
        {
            /// <summary>
            /// Parameters start at distinct values (a = 1, b = -1, c = 1, d = 2) so that the two
            /// terms of the exponent differ and the exponent stays bounded above.
            /// </summary>
            public CurveCalculator()
                : base(4)
            {
                base.Parameters[0] = 1.0;
                base.Parameters[1] = -1.0;
                base.Parameters[2] = 1.0;
                base.Parameters[3] = 2.0;
            }

            public override double ValueAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                double c = Parameters[2];
                double d = Parameters[3];
                // The −1 makes the curve pass through zero wherever the exponent is zero. For
                // example, with the starting values at x = 1 the exponent is 1·1 + (−1)·1 = 0,
                // giving exp(0) − 1 = 0.
                var y = Math.Exp(a * Math.Pow(x, c) + b * Math.Pow(x, d)) - 1;
                return y;
            }

            public override double SlopeAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                double c = Parameters[2];
                double d = Parameters[3];
                // This is the derivative of ValueAt. The constant −1 drops out, and the chain rule
                // multiplies the exponent's derivative by the same exponential.
                var slope = (a * c * Math.Pow(x, c - 1) + b * d * Math.Pow(x, d - 1)) * Math.Exp(a * Math.Pow(x, c) + b * Math.Pow(x, d));
                return slope;
            }
        }
    }
}
