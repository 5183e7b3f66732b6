/*
 * Wraps the library's four-parameter logistic curve and adds CalcX, which inverts it in closed
 * form after rejecting any y outside the asymptotes or too close to them. GetParams reads the
 * stored order (initial value, final value, centre, Hill slope) into the letters a, d, c and b
 * used by the formula. Coefficients lists the parameters in that same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Curves.Nonlinear;
using CurveFitSupport;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class FourParameterLogisticCurve : NonLinearCurveBase
    {
        private readonly bool isInvertedFunctionImplemented = true;

        public FourParameterLogisticCurve() : base(new Extreme.Mathematics.Curves.Nonlinear.FourParameterLogisticCurve())
        {
        }

        public FourParameterLogisticCurve(double initialValue, double hillSlope, double center, double finalValue) 
            : base(new Extreme.Mathematics.Curves.Nonlinear.FourParameterLogisticCurve{
                                                                                           InitialValue = initialValue,
                                                                                           HillSlope = hillSlope,
                                                                                           Center = center,
                                                                                           FinalValue = finalValue
                                                                                       })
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
                var coefficients = CoefficientArrayFactory.CreateArray(4);
                coefficients[0] = new Coefficient("a", "Initial Value");
                coefficients[1] = new Coefficient("d", "Final Value");
                coefficients[2] = new Coefficient("c", "Centre");
                coefficients[3] = new Coefficient("b", "Hill Slope");

                return coefficients;
            }
        }

        public override bool IsCoefficientsSortable
        {
            get
            {
                return true;
            }
        }

        public override PredictResult CalcX(double y)
        {
            double a, b, c, d;
            this.GetParams(out a, out b, out c, out d);

            // Either a or d may be the larger, so the bounds are taken as their minimum and
            // maximum rather than by position.
            var extremes = new List<double> { a, d };
            var upperAsymptote = extremes.Max();
            var lowerAsymptote = extremes.Min();
            
            if (y < lowerAsymptote)
            {
                return PredictResult.CreateFail("Y value is < than lower asymptote.");
            }
            if (y > upperAsymptote)
            {
                return PredictResult.CreateFail("Y value is > than upper asymptote.");
            }
            // A b near zero makes 1/b blow up, y at d divides by zero, and y at a leaves a zero
            // base; the tolerance for all three is 1e-10.
            if (Math.Abs(b) < 1e-10 || Math.Abs(y - a) < 1e-10 || Math.Abs(y - d) < 1e-10)
            {
               return PredictResult.CreateFail("Cannot calculate X on this curve.");
            }

            // Solves y = d + (a − d)/(1 + (x/c)^b) for x. For example, with a = 0, d = 100, c =
            // 10, b = 2 and y = 20: −100/−80 = 1.25, minus 1 gives 0.25, and its square root is
            // 0.5, so x = 5.
            return PredictResult.CreateSuccess(c * Math.Pow((a - d) / (y - d) - 1, 1 / b));
        }

        private void GetParams(out double a, out double b, out double c, out double d)
        {
            a = this.Parameters[0];
            d = this.Parameters[1];
            c = this.Parameters[2];
            b = this.Parameters[3];
        }
    }
}
