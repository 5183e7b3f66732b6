// Stand-in for the outside numerics library (Extreme.Mathematics.Curves), handing the numerical work on to MathNet.Numerics.
using System;
using Extreme.Mathematics.Algorithms;
using MathNet.Numerics.Interpolation;
using MathNetCubicSpline = MathNet.Numerics.Interpolation.CubicSpline;

namespace Extreme.Mathematics.Curves
{
    /// <summary>
    /// A piecewise cubic curve through knots. Its parameters are the knot x values (indices 0..N)
    /// followed by the spline's values at the knots (indices N+1..2N+1), N being the number of
    /// intervals. The knots are sorted by x.
    /// </summary>
    public class CubicSpline : Curve
    {
        private readonly double[] _x;
        private readonly double[] _y;
        private readonly MathNetCubicSpline _spline;

        public CubicSpline(double[] xValues, double[] yValues, CubicSplineKind kind) : base(2 * xValues.Length)
        {
            _x = (double[])xValues.Clone();
            _y = (double[])yValues.Clone();
            Array.Sort(_x, _y);
            _spline = Interpolate(_x, _y, kind);
            SetParameters();
        }

        private CubicSpline(double[] sortedX, double[] values) : base(2 * sortedX.Length)
        {
            _x = sortedX;
            _y = values;
            _spline = MathNetCubicSpline.InterpolateNaturalSorted(_x, _y);
            SetParameters();
        }

        /// <summary>
        /// The cubic smoothing spline of the data: smoothingParameter 1 interpolates, 0 gives the
        /// least-squares line, values between balance closeness to the data against curvature.
        /// </summary>
        public static CubicSpline CreateSmooth(double[] xValues, double[] yValues, double smoothingParameter)
        {
            var x = (double[])xValues.Clone();
            var y = (double[])yValues.Clone();
            Array.Sort(x, y);
            return new CubicSpline(x, SmoothingSpline.SmoothedValues(x, y, smoothingParameter));
        }

        public int NumberOfIntervals => _x.Length - 1;

        /// <summary>
        /// The x value of the knot with the given index.
        /// </summary>
        public double GetXValue(int index) => _x[index];

        public override double ValueAt(double x) => _spline.Interpolate(x);

        public override double SlopeAt(double x) => _spline.Differentiate(x);

        /// <summary>
        /// The cubic that the spline is on interval index. With local true it is in terms of the
        /// distance from the interval's start, otherwise in terms of x.
        /// </summary>
        public Polynomial GetIntervalPolynomial(int index, bool local)
        {
            var h = _x[index + 1] - _x[index];
            var slope0 = _spline.Differentiate(_x[index]);
            var slope1 = _spline.Differentiate(_x[index + 1]);
            var secant = (_y[index + 1] - _y[index]) / h;
            var coefficients = new[]
            {
                _y[index],
                slope0,
                (3 * secant - 2 * slope0 - slope1) / h,
                (slope0 + slope1 - 2 * secant) / (h * h)
            };

            if (local)
            {
                return new Polynomial(coefficients);
            }

            // c(x - x0) expanded in powers of x.
            var x0 = _x[index];
            var global = new double[4];
            for (var power = 0; power < 4; power++)
            {
                var binomial = 1.0;
                for (var k = 0; k <= power; k++)
                {
                    global[k] += coefficients[power] * binomial * Math.Pow(-x0, power - k);
                    binomial = binomial * (power - k) / (k + 1);
                }
            }

            return new Polynomial(global);
        }

        private static MathNetCubicSpline Interpolate(double[] x, double[] y, CubicSplineKind kind)
        {
            switch (kind)
            {
                case CubicSplineKind.Standard:
                    return MathNetCubicSpline.InterpolateBoundariesSorted(x, y,
                        SplineBoundaryCondition.ParabolicallyTerminated, 0,
                        SplineBoundaryCondition.ParabolicallyTerminated, 0);
                case CubicSplineKind.Natural:
                    return MathNetCubicSpline.InterpolateNaturalSorted(x, y);
                case CubicSplineKind.Akima:
                    return MathNetCubicSpline.InterpolateAkimaSorted(x, y);
                default:
                    throw new ArgumentException("A smoothing spline needs a smoothing parameter: use CubicSpline.CreateSmooth.", nameof(kind));
            }
        }

        private void SetParameters()
        {
            for (var i = 0; i < _x.Length; i++)
            {
                Parameters[i] = _x[i];
                Parameters[_x.Length + i] = _y[i];
            }
        }
    }
}
