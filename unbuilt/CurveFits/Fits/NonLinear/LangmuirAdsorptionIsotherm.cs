/*
 * Fits the one-parameter Langmuir isotherm y = K·x / (1 + K·x), which for positive K and x rises
 * from 0 toward 1 as K·x grows. K starts at 0, which gives a flat curve at 0. The NonLinear base
 * class fits the curve and calls StoreFitParameters to report K with its standard deviation.
 */
using CurveFits.Data;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using System;
using Extreme.Mathematics.Algorithms;

namespace CurveFits.Fits.NonLinear
{
    /// <summary>
    /// Fits a LangmuirAdsorptionIsotherm curve.
    /// </summary>
    public class LangmuirAdsorptionIsotherm : CurveFits.NonLinear
    {
        public LangmuirAdsorptionIsotherm(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        /// <summary>
        /// Creates the list of parameters for LangmuirAdsorptionIsotherm.
        /// </summary>
        public override void StoreFitParameters(NonlinearCurve curve, Extreme.Mathematics.LinearAlgebra.DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
                                  {
                                      new FitParameter("K", "K Langmuir", curve.Parameters[0],
                                                       parameterStandardDeviations[0])
                                  };
        }

        //y = Kx / (1 + Kx)
        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator()
                : base(1)
            {
                Parameters[0] = 0;
            }

            public override Double ValueAt(Double x)
            {
                var kx = Parameters[0] * x;
                return kx / (1 + kx);
            }

            public override Double SlopeAt(Double x)
            {
                var K = Parameters[0];
                var kx = K * x;
                // This is the derivative of K·x / (1 + K·x) with respect to x, and the two terms
                // simplify to K / (1 + K·x)². Example: K = 2, x = 1 gives 2/3 − 4/9 = 2/9.
                var output = K / (kx + 1) - Math.Pow(K, 2) * x / Math.Pow(kx + 1, 2);
                return output;
            }
        }
    }
}
