/*
 * Models y = Y0 − (V0/K)·(1 − e^(−K·x)), which equals Y0 at x = 0 and tends to Y0 − V0/K as K·x
 * grows large, and inverts it in closed form in CalcX. The data-based constructor seeds the three
 * parameters from an Exponential fit of the same data. Before taking the logarithm, CalcX checks
 * that y lies on the reachable side of that asymptote.
 */
using System;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class ExponentialDecayCurve : NonLinearCurveBase
    {
        private readonly bool isInvertedFunctionImplemented = true;

        public ExponentialDecayCurve(double y0, double v0, double k)
            : base(new ExponentialDecayModel
                   {
                       Parameters =
                       {
                               [0] = y0,
                               [1] = v0,
                               [2] = k
                       }
                   })
        {
        }

        public ExponentialDecayCurve(CurveFitData curveFitData)
            : base(new ExponentialDecayModel(curveFitData))
        {
        }

        public override bool IsInvertedFunctionImplemented
        {
            get
            {
                return this.isInvertedFunctionImplemented;
            }
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = CoefficientArrayFactory.CreateArray(3);
                coefficients[0] = new Coefficient("Y0");
                coefficients[1] = new Coefficient("V0");
                coefficients[2] = new Coefficient("K");

                return coefficients;
            }
        }

        public override PredictResult CalcX(double y)
        {
            double y0;
            double v0;
            double k;
            this.GetParams(out y0, out v0, out k);

            // V0 and K both appear as divisors in the range limit and in the inverse, so values
            // within 1e-10 of zero are rejected first.
            if (Math.Abs(v0) < 1e-10 || Math.Abs(k) < 1e-10)
            {
                return PredictResult.CreateFail("No solution");
            }

            // The log argument 1 − K·(Y0 − y)/V0 is positive only on one side of Y0 − V0/K: above
            // it when V0·K > 0 and below it otherwise. These checks keep Math.Log from receiving
            // zero or a negative number.
            if (v0 * k > 0)
            {
                if (y <= y0 - (v0/k))
                {
                    return PredictResult.CreateFail("Y is below allowed range");
                }
            }
            else
            {
                if (y >= y0 - (v0/k))
                {
                    return PredictResult.CreateFail("Y is above allowed range");
                }
            }

            // For example, with Y0 = 10, V0 = 2, K = 0.5 and y = 8, the limit is 6 and the
            // argument is 1 − 0.5·2/2 = 0.5. Then ln 0.5 ≈ −0.693, and multiplying by −1/K = −2
            // gives x ≈ 1.386; ValueAt(1.386) returns 8.
            return PredictResult.CreateSuccess(-(1/k)*Math.Log(1 - k*(y0 - y)/v0)); //calculate x value for specified y
        }

        private void GetParams(out double y0, out double v0, out double k)
        {
            y0 = this.Parameters[0];
            v0 = this.Parameters[1];
            k = this.Parameters[2];
        }

        private class ExponentialDecayModel : NonlinearCurve
        {
            public ExponentialDecayModel() : base(3)
            {
            }

            public ExponentialDecayModel(CurveFitData curveFitData) : this()
            {
                this.Initialize(curveFitData);
            }

            /// <summary>
            /// Y0 takes the fitted a, while V0 and K both take the negated fitted b.
            /// </summary>
            private void Initialize(CurveFitData curveFitData)
            {
                var exponential = new Exponential(curveFitData, WeightsStatics.WeightsSlot);
                var fitResult = exponential.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
                var a = exponential.FitParameters.ByParameter("a").Value;
                var b = exponential.FitParameters.ByParameter("b").Value;

                this.Parameters[0] = a;
                this.Parameters[1] = -b;
                this.Parameters[2] = -b;
            }

            /// <summary>
            ///     Exponential Decay
            /// </summary>
            public override double ValueAt(double x)
            {
                var y0 = this.Parameters[0];
                var v0 = this.Parameters[1];
                var k = this.Parameters[2];

                return y0 - (v0/k)*(1 - Math.Exp(-k*x));
            }

            public override double SlopeAt(double x)
            {
                var y0 = this.Parameters[0];
                var v0 = this.Parameters[1];
                var k = this.Parameters[2];

                // This is the derivative of the decay term; at x = 0 it equals −V0, so the sign of
                // V0 sets the starting direction.
                return -v0*(Math.Exp(-k*x));
            }
        }
    }
}
