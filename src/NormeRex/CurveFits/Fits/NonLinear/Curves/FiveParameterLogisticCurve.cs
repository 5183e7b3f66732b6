/*
 * Wraps the library's five-parameter logistic curve and adds CalcX, which solves that curve for x
 * given y. CalcX reads the parameters through GetParams and runs the checks in GetErrorMessages.
 * It computes x in CalculateX only when those checks return an empty string; otherwise the message
 * becomes a failed PredictResult. Coefficients lists the parameters in Parameters index order:
 * initial value, final value, centre, Hill slope and asymmetry factor.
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
    public class FiveParameterLogisticCurve : NonLinearCurveBase
    {
        /// <summary>
        /// Tolerance for treating the Hill slope, or the distance from y to either asymptote, as
        /// zero.
        /// </summary>
        const double ESPS = 1E-10;

        public FiveParameterLogisticCurve() : base(new Extreme.Mathematics.Curves.Nonlinear.FiveParameterLogisticCurve())
        {
        }

        public FiveParameterLogisticCurve(double initialValue, double hillSlope, double center, double finalValue, double asymmetryFactor) 
            : base(new Extreme.Mathematics.Curves.Nonlinear.FiveParameterLogisticCurve
                   {
                       InitialValue = initialValue,
                       HillSlope = hillSlope,
                       Center = center,
                       FinalValue = finalValue,
                       AsymmetryFactor = asymmetryFactor
                   })
        {
        }

        public override bool IsInvertedFunctionImplemented
        {
            get
            {
                return true;
            }
        }

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = CoefficientArrayFactory.CreateArray(5);
                coefficients[0] = new Coefficient("a", "Initial Value");
                coefficients[1] = new Coefficient("d", "Final Value");
                coefficients[2] = new Coefficient("c", "Centre");
                coefficients[3] = new Coefficient("b", "Hill Slope");
                coefficients[4] = new Coefficient("m", "Asymmetry Factor");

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
            double initialValue, hillSlope, center, finalValue, asymmetryFactor;
            this.GetParams(out initialValue, out hillSlope, out center, out finalValue, out asymmetryFactor);

            var errorMessages = this.GetErrorMessages(y, initialValue, hillSlope, center, finalValue, asymmetryFactor);

            if (!String.IsNullOrEmpty(errorMessages))
            {
                return PredictResult.CreateFail(errorMessages);
            }

            return PredictResult.CreateSuccess(this.CalculateX(y, initialValue, hillSlope, center, finalValue, asymmetryFactor));
        }

        private string GetErrorMessages(double y, double initialValue, double hillSlope, double center, double finalValue, double asymmetryFactor)
        {
            // The inverse raises to the power 1/m, so m = 0 cannot be inverted.
            if (asymmetryFactor == 0)
            {
                return "Cannot compute X with a curve with zero asymmetry factor.";
            }
            // For positive m, y must lie between the two asymptotes whichever of them is larger;
            // for negative m no range check is made.
            if (asymmetryFactor > 0)
            {
                var extremes = new List<double> { initialValue, finalValue };
                var max = extremes.Max();
                var min = extremes.Min();
                if (y < min)
                {
                    return "Y value is < than lower asymptote.";
                }
                if (y > max)
                {
                    return "Y value is > than upper asymptote.";
                }
            }
            // A Hill slope near zero makes 1/b blow up, y at the final value divides by zero, and
            // y at the initial value leaves a zero inner base. Each of these is rejected within
            // ESPS, after the range checks so that an out-of-range y gets the more specific
            // message.
            if (Math.Abs(hillSlope) < ESPS || Math.Abs(y - initialValue) < ESPS || Math.Abs(y - finalValue) < ESPS)
            {
                return "Cannot calculate X on this curve.";
            }
            return string.Empty;
        }

        /// <summary>
        /// The parameters are stored in the order initial, final, centre, slope, asymmetry, which
        /// differs from the argument order of the constructor and of this method.
        /// </summary>
        private void GetParams(out double initialValue, out double hillSlope, out double center, out double finalValue, out double asymmetryFactor)
        {
            initialValue = this.Parameters[0];
            finalValue = this.Parameters[1];
            center = this.Parameters[2];
            hillSlope = this.Parameters[3];
            asymmetryFactor = this.Parameters[4];
        }

        private double CalculateX(double y, double initialValue, double hillSlope, double center, double finalValue, double asymmetryFactor)
        {
            // Solves y = d + (a − d)/(1 + (x/c)^b)^m for x. For example, with a = 0, d = 100, c =
            // 10, b = 1, m = 1 and y = 50: (0 − 100)/(50 − 100) = 2, then 2^1 − 1 = 1, then 1^1 =
            // 1, so x = 10.
            return center * Math.Pow(Math.Pow(((initialValue - finalValue) / (y - finalValue)), 1 / asymmetryFactor) - 1, 1 / hillSlope);
        }
    }
}
