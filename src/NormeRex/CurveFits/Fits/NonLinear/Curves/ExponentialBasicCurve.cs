/*
 * Fits y = a + b·e^(−c·x) and can invert it to find x for a given y. The data-based constructor
 * seeds the model with a = 0, b = 0 and a rate chosen from the spread of the Y values, while the
 * other constructor takes all three parameters directly. CalcX reads the current parameters
 * through GetParams and solves the formula in closed form.
 */
using System;
using System.Linq;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class ExponentialBasicCurve : NonLinearCurveBase
    {
        private readonly bool isInvertedFunctionImplemented = true;

        /// <summary>
        /// The index initializer runs after ExponentialBasicModel's parameterless constructor and
        /// fills Parameters[0..2] in the order a, b, rate constant.
        /// </summary>
        public ExponentialBasicCurve(double a, double b, double rateConstant)
            : base(new ExponentialBasicModel
                   {
                       Parameters =
                       {
                               [0] = a,
                               [1] = b,
                               [2] = rateConstant
                       }
                   })
        {
        }

        public ExponentialBasicCurve(CurveFitData curveFitData)
            : base(new ExponentialBasicModel(curveFitData))
        {
        }

        public override bool IsInvertedFunctionImplemented
        {
            get
            {
                return isInvertedFunctionImplemented;
            }
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = CoefficientArrayFactory.CreateArray(3);
                coefficients[0] = new Coefficient("a");
                coefficients[1] = new Coefficient("b");
                coefficients[2] = new Coefficient("c", "Rate Constant");

                return coefficients;
            }
        }

        public override PredictResult CalcX(double y)
        {
            double a;
            double b;
            double c;
            this.GetParams(out a, out b, out c);

            try
            {
                // Inverts y = a + b·e^(−c·x) as x = ln((y − a)/b)/−c. For example, with a = 1, b =
                // 2, c = 0.5 and y = 1 + 2/e, (y − a)/b = 1/e, ln gives −1, and dividing by −0.5
                // gives x = 2. With doubles, a negative log argument yields NaN, a zero one yields
                // −∞, and a zero c yields an infinite or NaN quotient instead of throwing, so
                // these cases reach the IsFiniteNumber test.
                var x = Math.Log((y - a)/b)/-c; //calculate x value for specified y
                if (!x.IsFiniteNumber())
                {
                    return PredictResult.CreateFail("Cannot calculate X on this curve.");
                }

                return PredictResult.CreateSuccess(x);
            }
            catch (DivideByZeroException)
            {
                return PredictResult.CreateFail("Cannot calculate X on this curve.");
            }
        }

        /// <summary>
        /// The index order here matches the Coefficients array: a, b, then the rate constant.
        /// </summary>
        private void GetParams(out double a, out double b, out double c)
        {
            a = this.Parameters[0];
            b = this.Parameters[1];
            c = this.Parameters[2];
        }

        private class ExponentialBasicModel : NonlinearCurve
        {
            public ExponentialBasicModel() : base(3)
            {
            }

            public ExponentialBasicModel(CurveFitData curveFitData) : this()
            {
                var rateConstant = GetDefaultRateConstantBasedOnDynamicRange(curveFitData);
                this.Parameters[0] = 0.0;
                this.Parameters[1] = 0.0;
                this.Parameters[2] = rateConstant;
            }

            /// <summary>
            /// Returns 0 when max − min of Y exceeds 100000 and 1 otherwise. For example, Y running
            /// from 5 to 200005 has a range of 200000 and gives a starting rate of 0.
            /// </summary>
            private static double GetDefaultRateConstantBasedOnDynamicRange(CurveFitData curveFitData)
            {
                var dynamicRange = Math.Abs(curveFitData.Y.Max() - curveFitData.Y.Min());
                return dynamicRange > 100000 ? 0 : 1;
            }

            /// <summary>
            ///     Calculates the value of the exponential curve at the specified point.
            /// </summary>
            public override double ValueAt(double x)
            {
                var a = this.Parameters[0];
                var b = this.Parameters[1];
                var rateConstant = this.Parameters[2];

                // At x = 0 this gives a + b whatever the rate, and with the data-based seeds (a =
                // 0, b = 0) the starting curve is 0 everywhere.
                return a + (b*Math.Exp(-rateConstant*x));
            }
        }
    }
}
