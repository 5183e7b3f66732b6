/*
 * Fits y = a + b·e^(−c·x), a three-parameter exponential whose c is reported as the rate constant.
 * The constructor builds the curve from the data so that the starting c can depend on the spread
 * of the Y values. The NonLinear base class then fits the curve and calls StoreFitParameters,
 * which labels parameters 0, 1 and 2 by index against their standard deviations.
 */
using System.Linq;
using CurveFits.Data;
using CurveFits.Utility;
using Extreme.Mathematics.LinearAlgebra;
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Algorithms;
using Extreme.Mathematics;

namespace CurveFits.Fits.NonLinear
{
    public class ExponentialBasic : CurveFits.NonLinear 
    {
        public ExponentialBasic(CurveFitData data)
            : base(data, new CurveCalculator(data))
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
                                      new FitParameter("c", "Rate Constant",curve.Parameters[2],
                                                       parameterStandardDeviations[2])
                                  };
        }

        class CurveCalculator : NonlinearCurve
        {
            public CurveCalculator(CurveFitData data)
                : base(3)
            {
                // Only c is chosen from the data. a and b start at 0, so the initial curve is flat
                // at 0 whatever c is.
                var c = CalculateCEstimateLookingAtYRange(data);
                Parameters[0] = 0;
                Parameters[1] = 0;
                Parameters[2] = c;
            }

            static double CalculateCEstimateLookingAtYRange(CurveFitData data)
            {
                // Example: Y values spanning 5 to 200005 give a range of 200000, which is above
                // the threshold, so c starts at 0.0. A span of 10 gives 1.0.
                var range = Math.Abs(data.Y.Max() - data.Y.Min());

                if (range > 100000)
                {
                    return 0.0;
                }
                return 1.0;
            }

            static double CalculateCEstimateLookingAtSlopes(CurveFitData data)
            {
                CurveFitData left, right;
                CurveFitDataSubSets.SubsetLeftAndRight(data, out left, out right);

                var firstSlope = LinearRegressionSlope.CalculateSlope(left);
                var lastSlope = LinearRegressionSlope.CalculateSlope(right);

                if (firstSlope < lastSlope)
                {
                    //peak with b and c in range 0 to +infinity
                    return 0.0;
                }
                else
                {
                    //trough with b and c in range -infinity to 0
                    return 1.0;
                }
            }

            public override double ValueAt(double x)
            {
                double a = Parameters[0];
                double b = Parameters[1];
                double c = Parameters[2];


                // The curve rises or decays with x depending on the signs of b and c. With c = 0
                // the exponential term is 1 and the curve is the constant a + b.
                return a + b * Math.Exp(-c * x);
            }
        }
    }
}
