/*
 * Fits the model y = a + b / 2^(x/c) with three coefficients stored in a private model's
 * Parameters array, in the order a, b, half-life. The public class wraps that model through
 * NonLinearCurveBase and names the coefficients in the same order. CalcX inverts the curve using
 * the current parameters from GetParams, and returns a failed PredictResult instead of a number
 * when there is no finite answer.
 */
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using System;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    /// <summary>
    /// Model y = a + b / 2^(x/c), where c is the half-life.
    /// </summary>
    public class ExponentialHalfLifeCurve : NonLinearCurveBase
    {
        private readonly bool isInvertedFunctionImplemented = true;

        public ExponentialHalfLifeCurve() : base(new HalfLifeModel())
        {
        }

        /// <summary>
        /// The object initializer runs after the HalfLifeModel constructor, so these three values
        /// replace its defaults.
        /// </summary>
        public ExponentialHalfLifeCurve(double a, double b, double halfLife)
            : base(new HalfLifeModel
                   {
                       Parameters =
                       {
                               [0] = a,
                               [1] = b,
                               [2] = halfLife
                       }
                   })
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
                // Index 2 must stay in step with Parameters[2], which ValueAt reads as the
                // half-life.
                coefficients[2] = new Coefficient("c", "Half-life");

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
                // This equals c·log2(b/(y − a)). For example a=0, b=8, c=1, y=2 gives log2(4) = 2,
                // and ValueAt(2) = 8/4 = 2.
                var x = Math.Log(Math.Pow((b/(y - a)), c), 2); //calculate x value for specified y
                // If y equals a, b/(y − a) is infinite. If b/(y − a) is negative and c is not a
                // whole number, Pow gives NaN. Both end here as a failure.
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

        private void GetParams(out double a, out double b, out double c)
        {
            a = this.Parameters[0];
            b = this.Parameters[1];
            c = this.Parameters[2];
        }

        private class HalfLifeModel : NonlinearCurve
        {
            /// <summary>
            /// The half-life starts at 1 rather than 0 because ValueAt divides x by it.
            /// </summary>
            public HalfLifeModel()  : base(3)
            {
                this.Parameters[0] = 0.0;
                this.Parameters[1] = 0.0;
                this.Parameters[2] = 1.0;
            }

            /// <summary>
            ///     Calculates the value of the exponential curve at the specified point.
            /// </summary>
            public override double ValueAt(double x)
            {
                var a = this.Parameters[0];
                var b = this.Parameters[1];
                var halfLife = this.Parameters[2];

                // At x = 0 this gives a + b, and each further c units of x halves the b term. For
                // example, a=1, b=8, c=2, x=4 gives 1 + 8/4 = 3.
                return a + b / Math.Pow(2, (x / halfLife));
            }
        }
    }
}
