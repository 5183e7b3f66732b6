/*
 * Fits y = a + b / 2^(x / c), where c is the half-life: each increase of c in x halves the b term.
 * The curve object starts from a = 0, b = 0, c = 1. The NonLinear base class fits it and then
 * calls StoreFitParameters to label the parameters by index.
 */
using CurveFits.Data;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using System;
using Extreme.Mathematics.LinearAlgebra;

namespace CurveFits.Fits.NonLinear
{
    /// <summary>
    /// Fits an exponential decay expressed through its half-life
    /// </summary>
    public class ExponentialHalfLife : CurveFits.NonLinear
    {
        public ExponentialHalfLife(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        public override void StoreFitParameters(NonlinearCurve curve, DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
                                  {
                                      new FitParameter("a", "a", curve.Parameters[0],
                                                       parameterStandardDeviations[0]),
                                      new FitParameter("b", "b", curve.Parameters[1],
                                                       parameterStandardDeviations[1]),
                                      new FitParameter("c", "Half-life", curve.Parameters[2],
                                                       parameterStandardDeviations[2])
                                  };
        }

        //y = a + b / 2^(x / c)
        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator()
                : base(3)
            {
                Parameters[0] = 0;
                Parameters[1] = 0;
                // c starts at 1 rather than 0 because ValueAt divides x by it.
                Parameters[2] = 1;
            }

            public override double ValueAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                double c = Parameters[2];
                // Example: a = 1, b = 8, c = 2 at x = 4 gives 1 + 8 / 2^2 = 3.
                return a + b / Math.Pow(2, x / c);
            }
        }
    }
}
