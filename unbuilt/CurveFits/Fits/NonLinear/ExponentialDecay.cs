/*
 * Fits y = Y0 − (V0/K)(1 − e^(−K·x)), starting from the result of a plain Exponential fit on the
 * same data. After fitting, StoreFitParameters records Y0, V0 and K by name. CalculateXTransformed
 * then reads them back and inverts the curve to find the x that gives a requested y. It rejects
 * any y on the far side of the limit Y0 − V0/K, which the curve approaches but never reaches.
 */
using System;
using CurveFits.Data.LogTransform;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    public class ExponentialDecay : CurveFits.NonLinear
    {
        public ExponentialDecay(CurveFitData data)
            : base(data, new CurveCalculator(data))
        {
        }

        public override void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
            {
                new FitParameter("Y0","Y0", curve.Parameters[0], parameterStandardDeviations[0]),
                new FitParameter("V0", "V0", curve.Parameters[1], parameterStandardDeviations[1]),
                new FitParameter("K", "K", curve.Parameters[2], parameterStandardDeviations[2]),
            };
        }

        /// <summary>
        /// This reads the names written by StoreFitParameters, so it only works after a fit has
        /// stored them.
        /// </summary>
        private void GetCoeffs(out double y0, out double v0, out double k)
        {            
            y0 = FitParameters.ByParameter("Y0").Value;
            v0 = FitParameters.ByParameter("V0").Value;
            k = FitParameters.ByParameter("K").Value;
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            var y0 = default(double);
            var v0 = default(double);
            var k = default(double);

            GetCoeffs(out y0, out v0, out k);

            // V0 or K near zero would divide by zero, both in the limit Y0 − V0/K and inside the
            // logarithm below.
            if (Math.Abs(v0) < 1E-10 || Math.Abs(k) < 1E-10)
            {
                return PredictResult.CreateFail("No solution");
            }

            // These checks keep the logarithm's argument 1 − K(Y0 − y)/V0 positive. When V0·K > 0,
            // y must lie above the limit. Otherwise y must lie below it.
            if (v0 * k > 0)
            {
                if (y <=  (y0 - v0 / k))  return PredictResult.CreateFail("Y is below allowed range");
            }
            else
            {
                if (y >= (y0 - v0 / k)) return PredictResult.CreateFail("Y is above allowed range");
            }

            // Worked example with Y0 = 10, V0 = 2 and K = 1, which gives a limit of 8. For y = 9,
            // the argument is 1 − 1·1/2 = 0.5, so x = −ln 0.5 ≈ 0.693. ValueAt(0.693) returns 10 −
            // 2·(1 − 0.5) = 9.
            var x = -(1 / k) * Math.Log(1 - k * (y0 - y) / v0);
            return PredictResult.CreateSuccess(x);
        }

        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator(CurveFitData data)
                : base(3)
            {
                CreateInitialEstimatesFromExponential(data);
            }

            private void CreateInitialEstimatesFromExponential(CurveFitData data)
            {
                // The Exponential fit runs on untransformed data. Its "a" becomes the starting Y0,
                // and its "b", negated, becomes the starting value for both V0 and K, so V0/K
                // starts at 1.
                var exponential = new Exponential(data);
                exponential.Fit(LogType.None, LogType.None);
                var c = exponential.FitParameters.ByParameter("a").Value;
                var k = exponential.FitParameters.ByParameter("b").Value;

                base.Parameters[0] = c;
                base.Parameters[1] = -k;
                base.Parameters[2] = -k;
            }

            public override double ValueAt(double x)
            {
                double y0 = Parameters[0];
                double v0 = Parameters[1];
                double k = Parameters[2];
                // At x = 0 the bracket is zero, so the curve starts at Y0.
                var y = y0 - (v0 / k) * (1 - Math.Exp(-k * x));
                return y;
            }

            public override double SlopeAt(double x)
            {
                var y0 = Parameters[0];
                var v0 = Parameters[1];
                var k = Parameters[2];
                // This is the derivative of ValueAt: the factor V0/K times K·e^(−K·x) leaves
                // −V0·e^(−K·x).
                var slope = -v0 * Math.Exp(-k * x);
                return slope;
            }
        }
    }
}
