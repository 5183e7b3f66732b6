/*
 * Fits y = a + e^(b·x) through the shared NonLinear fitting path. The constructor hands a
 * two-parameter CurveCalculator to the base class, which fits it and then calls StoreFitParameters
 * to label the results. Parameter 0 is reported as "a" and parameter 1 as "b", each matched by
 * index to its standard deviation.
 */
using CurveFits.Data;
using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using System;
using Extreme.Mathematics.Algorithms;

namespace CurveFits.Fits.NonLinear
{
    /// <summary>
    /// Fits an Exponential curve
    /// </summary>
    public class Exponential : CurveFits.NonLinear
    {
        public Exponential(CurveFitData data)
            : base(data, new CurveCalculator())
        {
        }

        /// <summary>
        /// Creates the list of fit parameters for an Exponential
        /// </summary>
        public override void StoreFitParameters(NonlinearCurve curve, Extreme.Mathematics.LinearAlgebra.DenseVector parameterStandardDeviations)
        {
            FitParameters = new FitParameters
                                  {
                                      new FitParameter("a", "Intercept", curve.Parameters[0],
                                                       parameterStandardDeviations[0]),
                                      new FitParameter("b", "b",curve.Parameters[1],
                                                       parameterStandardDeviations[1])
                                  };
        }

        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator()
                : base(2)
            {
                // Both parameters start at 0, so before fitting the curve is e^0 = 1 for every x.
                Parameters[0] = 0;
                Parameters[1] = 0;
            }

            public override double ValueAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                return a + Math.Exp(b * x);
            }
            /// <summary>
            /// This is the derivative of a + e^(b·x) with respect to x, so a drops out. Example: b
            /// = 2, x = 0 gives 2·1 = 2.
            /// </summary>
            public override double SlopeAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                return b * Math.Exp(b * x);
            }
        }
    }
}
