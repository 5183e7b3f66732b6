/*
 * Fits a single Gaussian peak, y = a·e^(−(x−b)²/(2c²)), with height a, centre b and width c, and
 * no baseline term. The NonLinear base class fits the curve starting from all three parameters at
 * 1. It then calls StoreFitParameters, which reports the parameters in that index order with their
 * standard deviations.
 */
using CurveFits.Data;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using System;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    /// <summary>
    /// Fits a Gaussian with limits of single positive peak and zero baseline
    /// </summary>
    public class Gaussian : CurveFits.NonLinear
    {
        public Gaussian(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        /// <summary>
        /// Creates the list of parameters for the Gaussian curve.
        /// </summary>
        public override void StoreFitParameters(NonlinearCurve curve, Extreme.Mathematics.LinearAlgebra.DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
                                  {
                                      new FitParameter("a", "Height", curve.Parameters[0],
                                                       parameterStandardDeviations[0]),
                                      new FitParameter("b", "Centre", curve.Parameters[1],
                                                       parameterStandardDeviations[1]),
                                      new FitParameter("c", "RMS Width", curve.Parameters[2],
                                                       parameterStandardDeviations[2])
                                  };
        }

        ///<summary>
        ///f(x)=a*exp(-(x-b)^2/(2*c^2))
        /// </summary>
        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator()
                : base(3)
            {
                // Starting c at 1 keeps the denominator 2·c² non-zero in ValueAt.
                Parameters[0] = 1;
                Parameters[1] = 1;
                Parameters[2] = 1;
            }

            public override double ValueAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                double c = Parameters[2];
                // Example: a = 1, b = 1, c = 1 gives 1 at x = 1 and e^(−0.5) ≈ 0.607 at x = 2. The
                // sign of c has no effect because it is squared.
                return a * Math.Exp(-Math.Pow(x - b, 2) / (2 * Math.Pow(c, 2)));

            }
        }
    }
}
