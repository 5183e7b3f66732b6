/*
 * Fits y = a·x^b, with a negative x mapped to −a·|x|^b so that the curve stays real and
 * odd-symmetric instead of becoming NaN. The inner function holds the amplitude in slot 0 and the
 * exponent in slot 1. The outer class adds coefficient names and an inverse built from the same
 * signed power.
 */
using System;
using System.Diagnostics;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class PowerCurveCurve : NonLinearCurveBase
    {
        public PowerCurveCurve() : base(new PowerCurveFunction())
        {
        }

        public PowerCurveCurve(double amplitude, double exponent) : base(
            new PowerCurveFunction
            { Parameters = { [0] = amplitude, [1] = exponent } })
        {
        }

        public override bool IsInvertedFunctionImplemented => true;

        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = new Coefficient[2];
                coefficients[0] = new Coefficient("a", "Amplitude");
                coefficients[1] = new Coefficient("b", "Exponent");
                return coefficients;
            }
        }

        /// <summary>
        /// Inverts y = a·x^b as x = (y/a)^(1/b). Example: with a 2 and b 3, y 16 gives 8^(1/3) = 2,
        /// and y −16 gives −2 through the signed Pow.
        /// </summary>
        public override PredictResult CalcX(double y)
        {
            GetFitParameters(out var a, out var b);
            try
            {
                return PredictResult.CreateSuccess(Pow(y / a, 1 / b));
            }
            catch (DivideByZeroException ex)
            {
                return PredictResult.CreateFail("Cannot calculate X on this curve.");
            }
        }

        private void GetFitParameters(out double a, out double b)
        {
            a = Parameters[0];
            b = Parameters[1];
        }

        /// <summary>
        /// Math.Pow returns NaN for a negative base with a fractional exponent, so the sign is
        /// taken out first and put back afterwards: Pow(−8, 1/3) = −2.
        /// </summary>
        private static double Pow(double x, double y)
        {
            if (x < 0)
            {
                return 0 - Math.Pow(0 - x, y);
            }

            return Math.Pow(x, y);
        }

        private class PowerCurveFunction : NonlinearCurve
        {
            public PowerCurveFunction() : base(2)
            {
                Parameters[0] = 0d;
                Parameters[1] = 0d;
            }

            public override double ValueAt(double x)
            {
                // Writes each evaluated x and the current exponent to the trace listeners.
                Trace.WriteLine($"x:{x}, b:{Parameters[1]}");
                return Parameters[0] * Pow(x, Parameters[1]);
            }

            public override double SlopeAt(double x)
            {
                return Parameters[0] * Parameters[1] * Math.Pow(x, Parameters[1] - 1d);
            }
        }
    }
}
