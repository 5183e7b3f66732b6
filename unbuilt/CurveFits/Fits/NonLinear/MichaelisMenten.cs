/*
 * Fits the saturation curve y = Vmax·x/(Km + x), starting with both parameters at one. After
 * fitting, the parameters are stored under the names "Vmax" and "Km". CalculateXTransformed reads
 * them back and solves the curve for x, accepting only y values from zero up to, but not
 * including, Vmax.
 */
using System;
using CurveFits.Data.LogTransform;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    public class MichaelisMenten : CurveFits.NonLinear
    {
        public MichaelisMenten(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        public override void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
            {
                new FitParameter("Vmax", "Vmax", curve.Parameters[0], parameterStandardDeviations[0]),
                new FitParameter("Km", "Km", curve.Parameters[1], parameterStandardDeviations[1])
            };
        }

        /// <summary>
        /// This depends on StoreFitParameters having run, since it looks up the stored names.
        /// </summary>
        private void GetCoeffs(out double vMax, out double kM)
        {
            vMax = FitParameters.ByParameter("Vmax").Value;
            kM = FitParameters.ByParameter("Km").Value;
        }

        public override PredictResult CalculateXTransformed(double y)
        {
            var vMax = default(double);
            var kM = default(double);

            GetCoeffs(out vMax, out kM);

            if (y < 0)
            {
                return PredictResult.CreateFail("Y < 0.");
            }

            // The curve approaches Vmax without reaching it. At y = Vmax the denominator below
            // would be zero, and above Vmax the result would be negative.
            if (y >= vMax)
            {
                return PredictResult.CreateFail("Y > Vmax.");
            }

            // Worked example with Vmax = 10 and Km = 2. For y = 5, x = 2·5/(10 − 5) = 2.
            // ValueAt(2) gives 10·2/4 = 5.
            var x = kM * y / (vMax - y);
            return PredictResult.CreateSuccess(x);
        }
       
        class CurveCalculator : NonlinearCurve
        {
            /// <summary>
            /// All starting estimates are one, so the fit begins from a curve defined at x = 0.
            /// </summary>
            public CurveCalculator() : base(2)
            {
                base.Parameters[0] = 1.0;
                base.Parameters[1] = 1.0;
            }

            public override double ValueAt(double x)
            {
                var vMax = Parameters[0];
                var kM = Parameters[1];
                var y = vMax * x / (kM + x);
                return y;
            }

            public override double SlopeAt(double x)
            {
                var vMax = Parameters[0];
                var kM = Parameters[1];
                // Quotient-rule derivative, equal to Vmax·Km/(x + Km)². For example, with Vmax =
                // 1, Km = 1 and x = 1, it gives 1/2 − 1/4 = 0.25.
                var slope = vMax / (x + kM) - vMax * x / Math.Pow(x + kM, 2);
                return slope;
            }
        }
    }
}
