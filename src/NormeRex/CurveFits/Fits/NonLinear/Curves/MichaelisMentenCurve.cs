/*
 * Models the Michaelis–Menten saturation curve y = Vmax·x / (Km + x) on top of the numeric
 * library's NonlinearCurve. A private function class holds Vmax in parameter slot 0 and Km in slot
 * 1. The outer class wraps that function through NonLinearCurveBase, names the coefficients and
 * adds the closed-form inverse. Starting values come either straight from the caller or from a
 * double-reciprocal linear regression over the data, which the data constructor runs when the
 * curve is built.
 */
using System;
using System.Linq;
using Extreme.Mathematics.Curves;
using NormeRex.CurveFits.Data;

namespace NormeRex.CurveFits.Fits.NonLinear.Curves
{
    public class MichaelisMentenCurve : NonLinearCurveBase
    {
        /// <summary>
        /// The object initializer writes straight into the wrapped curve's parameter vector, so the
        /// slot order must match ValueAt: index 0 is Vmax and index 1 is Km.
        /// </summary>
        public MichaelisMentenCurve(double Vmax, double Km) : base(
            new MichaelisMentenFunction
                { Parameters = { [0] = Vmax, [1] = Km } })
        {
        }

        public MichaelisMentenCurve(CurveFitData curveFitData) : base(
            new MichaelisMentenFunction(curveFitData))
        {
        }

        public override bool IsInvertedFunctionImplemented => true;

        /// <summary>
        /// Builds a fresh array on each read, in the same order as the parameter slots.
        /// </summary>
        public override Coefficient[] Coefficients
        {
            get
            {
                var coefficients = new Coefficient[2];
                coefficients[0] = new Coefficient("Vmax");
                coefficients[1] = new Coefficient("Km");
                return coefficients;
            }
        }

        /// <summary>
        /// Solves y = Vmax·x/(Km+x) for x. Example: with Vmax 10, Km 2 and y 5 this gives
        /// 2·5/(10−5) = 2, and ValueAt(2) returns 5 again.
        /// </summary>
        public override PredictResult CalcX(double y)
        {
            GetFitParameters(out var vmax, out var km);
            return PredictResult.CreateSuccess(km * y / (vmax - y));
        }

        private void GetFitParameters(out double vmax, out double km)
        {
            vmax = Parameters[0];
            km = Parameters[1];
        }

        private class MichaelisMentenFunction : NonlinearCurve
        {
            public MichaelisMentenFunction() : base(2)
            {
            }

            public MichaelisMentenFunction(CurveFitData curveFitData) : this()
            {
                var parameters = EstimateParameters(curveFitData);
                Parameters[0] = parameters.Vmax;
                Parameters[1] = parameters.Km;
            }

            /// <summary>
            /// Fits 1/y = (Km/Vmax)·(1/x) + 1/Vmax as a straight line, so the intercept c is 1/Vmax
            /// and the slope m is Km/Vmax. Example: c 0.5 and m 2 give Vmax 2 and Km 4.
            /// </summary>
            private MichaelisMentenParameters EstimateParameters(CurveFitData curveFitData)
            {
                var regression = new LinearRegression(ReciprocalData(curveFitData), CurveFitSupport.WeightsStatics.WeightsSlot);
                regression.Fit(LogTransform.LogType.None, LogTransform.LogType.None);
                var intercept = regression.FitParameters.ByParameter("c").Value;
                var slope = regression.FitParameters.ByParameter("m").Value;
                var vmax = 1d / intercept;
                var km = slope * vmax;
                return new MichaelisMentenParameters(vmax, km);
            }

            private static CurveFitData ReciprocalData(CurveFitData curveFitData)
            {
                // Points with a zero X or Y are dropped because their reciprocals would be
                // infinite and would swamp the regression.
                var validData = new CurveFitData(curveFitData.Where(point => point.Y != 0d && point.X != 0d));
                return CurveFitDataFactory.FromDouble(
                    validData.X.Select(x => 1d / x).ToArray(),
                    validData.Y.Select(y => 1d / y).ToArray());
            }

            public override double ValueAt(double x)
            {
                var vmax = Parameters[0];
                var km = Parameters[1];
                return vmax * x / (km + x);
            }

            /// <summary>
            /// Derivative of ValueAt with respect to x. Example: Vmax 10, Km 2 and x 2 give 10·2/16
            /// = 1.25.
            /// </summary>
            public override double SlopeAt(double x)
            {
                var vmax = Parameters[0];
                var km = Parameters[1];
                return vmax * km / Math.Pow(x + km, 2d);
            }

            private class DistancedPoint
            {
                private readonly double _distanceFromZero;
                private readonly CurveFitData.CurveFitDataPoint _point;

                public DistancedPoint(CurveFitData.CurveFitDataPoint point, double distanceFromZero)
                {
                    _point = point;
                    _distanceFromZero = distanceFromZero;
                }

                public double DistanceFromZero => _distanceFromZero;

                public CurveFitData.CurveFitDataPoint Point => _point;

                public override string ToString()
                {
                    return $"{DistanceFromZero}, X:{Point.X}, Y:{Point.Y}";
                }
            }

            private class MichaelisMentenParameters
            {
                private readonly double _vmax;
                private readonly double _km;

                public MichaelisMentenParameters(double vmax, double km)
                {
                    _vmax = vmax;
                    _km = km;
                }

                public double Vmax => _vmax;

                public double Km => _km;
            }
        }
    }
}
