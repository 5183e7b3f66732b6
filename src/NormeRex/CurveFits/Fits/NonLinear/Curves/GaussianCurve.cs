/*
 * Fits a Gaussian peak y = a·e^(−(x − b)²/(2c²)) with height a, centre b and RMS width c, and
 * inverts it in CalcX. The data-based constructor estimates the starting height, centre and width
 * from the tallest Y value and the X values. CalcX reads the parameters through GetParams.
 */
using System;
using System.Linq;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class GaussianCurve : NonLinearCurveBase
    {
        private readonly bool isInvertedFunctionImplemented = true;

        public GaussianCurve(double height, double centre, double rmsWidth)
            : base(new GaussianModel
                   {
                       Parameters =
                       {
                               [0] = height,
                               [1] = centre,
                               [2] = rmsWidth
                       }
                   })
        {
        }

        public GaussianCurve(CurveFitData curveFitData) : base(new GaussianModel(curveFitData))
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
                coefficients[0] = new Coefficient("a", "Height");
                coefficients[1] = new Coefficient("b", "Centre");
                coefficients[2] = new Coefficient("c", "RMS Width");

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
                // Solves the Gaussian for x only on the side at or above the centre, as x = b +
                // √(−2c²·ln(y/a)). For example, with a = 10, b = 5, c = 2 and y = 10·e^(−0.5):
                // ln(y/a) = −0.5, −2·4·−0.5 = 4, and its root is 2, so x = 7. The mirror point 3
                // is never returned.
                return PredictResult.CreateSuccess(b + Math.Pow((-2 * (Math.Pow(c, 2)) * Math.Log(y / a)), .5));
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

        private class GaussianModel : NonlinearCurve
        {
            public GaussianModel() : base(3)
            {
            }

            public GaussianModel(CurveFitData curveFitData)  : this()
            {
                var height = curveFitData.Y.Max();
                // The centre is the X of the first point whose Y is within 1e-6 of the peak, so
                // when several points tie for the peak, the earliest in XY wins.
                var centre = curveFitData.XY.First(e => Math.Abs(e.Item2 - height) < 1e-6).Item1;
                var min = curveFitData.X.Min();
                var max = curveFitData.X.Max();
                // When the first or last point holds the peak Y, the width is half the whole X
                // span; otherwise it is half the distance from the smallest X to the centre. For
                // example, X running from 0 to 10 with an interior peak at 4 gives a width of 2.
                var onEnds = Math.Abs(curveFitData.Y.First() - height) < 1e-6 || Math.Abs(curveFitData.Y.Last() - height) < 1e-6;
                var width = onEnds ? Math.Abs(max - min)/2 : (centre - min)/2;
                this.Parameters[0] = height;
                this.Parameters[1] = centre;
                this.Parameters[2] = width;
            }
   
            /// <summary>
            ///     Gaussian
            /// </summary>
            /// <param name="x">Position</param>
            /// <returns>y Intensity</returns>
            public override double ValueAt(double x)
            {
                var h = this.Parameters[0];
                var c = this.Parameters[1];
                var w = this.Parameters[2];

                return h*Math.Exp(-Math.Pow(x - c, 2)/(2*Math.Pow(w, 2)));
            }
        }
    }
}
