/*
 * Fits a cubic smoothing spline to data, lowering its smoothing factor in fixed steps from 1 until
 * the curve has few enough extrema and inflection points. Fit stores the chosen spline, its
 * smoothing factor, the iteration count, the extrema, the inflection points and the weighted RMS,
 * and MinMaxPointsOfSpline locates the extrema and inflection points through per-interval
 * derivative roots. CalculateY and CalculateX read the stored spline, and CalculateX also reads
 * the stored extrema, so Fit must run before either. Outside the knot range both extrapolate along
 * the end tangents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Extreme.Mathematics;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.LinearAlgebra;
using Extreme.Mathematics.Optimization;

namespace NormeRex.CurveFits.Fits.CubicSpline.AutoSmoothed
{
    public class AutomaticSmoothedSplineGenerator
    {
        /// <summary>
        /// Starts at 0, so unless raised, Fit accepts only a spline with no interior extrema.
        /// </summary>
        private int _maxExtrema;
        private double _smoothingIncrement;
        private int _iterationsNeeded;
        private Extreme.Mathematics.Curves.CubicSpline _spline;
        private double _s;
        private double _rms;
        private double[] _extrema;
        private double[] _inflectionPoints;
        private int _maxInflectionPoints = 1;
        private int _maxIterations = int.MaxValue;
        /// <summary>
        /// Tolerance used to drop roots at the outer ends of the spline and roots that repeat the
        /// previous one.
        /// </summary>
        private static double _eps = 1.4901161193847656E-08;

        public AutomaticSmoothedSplineGenerator()
        {
        }

        public int MaxInflectionPoints
        {
            get => this._maxInflectionPoints;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MaxInflectionPoints");
                }

                this._maxInflectionPoints = value;
            }
        }

        public int MaxExtrema
        {
            get => this._maxExtrema;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("MaxExtrema");
                }

                this._maxExtrema = value;
            }
        }

        public int MaxIterations
        {
            get => this._maxIterations;
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("MaxIterations");
                }

                this._maxIterations = value;
            }
        }

        public double SmoothingIncrement
        {
            get => this._smoothingIncrement;
            set
            {
                // A positive increment is required for each loop pass to lower s.
                if (value <= 0.0)
                {
                    throw new ArgumentOutOfRangeException("SmoothingIncrement");
                }

                this._smoothingIncrement = value;
            }
        }

        public int IterationsNeeded => this._iterationsNeeded;

        public double RootMeanSquare => this._rms;

        public double SmoothingFactor => this._s;

        public double[] InflectionPoints => this._inflectionPoints;

        public double[] Extrema => this._extrema;

        /// <summary>
        /// Starts from the interpolating spline (smoothing 1) and lowers the smoothing by SmoothingIncrement until
        /// the spline has no more than MaxInflectionPoints inflection points and MaxExtrema extrema, or MaxIterations
        /// is reached, or the smoothing reaches 0 (the least-squares line). RootMeanSquare is the weighted root mean
        /// square of the residuals of the spline returned.
        /// </summary>
        public Extreme.Mathematics.Curves.CubicSpline Fit(Extreme.Mathematics.Vector<double> x, Extreme.Mathematics.Vector<double> y, Extreme.Mathematics.Vector<double> weights)
        {
            var xValues = x.ToArray();
            var yValues = y.ToArray();
            var s = 1.0;
            this._iterationsNeeded = 0;
            while (true)
            {
                this._iterationsNeeded++;
                this._spline = Extreme.Mathematics.Curves.CubicSpline.CreateSmooth(xValues, yValues, s);
                this._s = s;
                var points = MinMaxPointsOfSpline(this._spline);
                this._extrema = points.Item1;
                this._inflectionPoints = points.Item2;
                if ((this._inflectionPoints.Length <= this._maxInflectionPoints && this._extrema.Length <= this._maxExtrema)
                    || this._iterationsNeeded >= this._maxIterations || s <= 0.0)
                {
                    break;
                }
                // Clamping makes the final attempt use exactly 0, after which the s <= 0 test ends
                // the loop.
                s = Math.Max(0.0, s - this._smoothingIncrement);
            }

            double sumOfSquares = 0.0, sumOfWeights = 0.0;
            for (var i = 0; i < xValues.Length; i++)
            {
                // A null weight vector weights every point as 1. Example: residuals 1 and -1 with
                // weights 1 and 3 give sqrt((1+3)/4) = 1.
                var weight = weights == null ? 1.0 : weights[i];
                var residual = yValues[i] - this._spline.ValueAt(xValues[i]);
                sumOfSquares += weight * residual * residual;
                sumOfWeights += weight;
            }
            // Zero total weight yields NaN rather than a division by zero.
            this._rms = sumOfWeights > 0 ? Math.Sqrt(sumOfSquares / sumOfWeights) : double.NaN;
            return this._spline;
        }

        private static void AddExtremum(double min, double max, List<double> roots, double root)
        {
            // Roots within _eps of the first or last knot are ignored, so the spline's ends never
            // count as extrema or inflection points.
            if (root < min + _eps || root > max - _eps)
                return;

            // Only the last added root is compared, which removes a root found both at the end of
            // one interval and at the start of the next.
            if (roots.Count > 0 && Math.Abs(roots[roots.Count - 1] - root) < _eps)
                return;

            roots.Add(root);
        }

        private static Tuple<double[], double[]> MinMaxPointsOfSpline(Extreme.Mathematics.Curves.CubicSpline spline)
        {
            var roots2 = new List<double>();
            var roots1 = new List<double>();
            var minX = spline.GetXValue(0);
            var maxX = spline.GetXValue(spline.NumberOfIntervals);

            for (var i = 0; i < spline.NumberOfIntervals; ++i)
            {
                var start = spline.GetXValue(i);
                var length = spline.GetXValue(i + 1) - start;
                // Roots are tested against 0..length and shifted by start, so each interval
                // polynomial is used in coordinates local to the interval's left knot.
                var firstDerivative = spline.GetIntervalPolynomial(i, true).GetDerivative();
                var extrema = firstDerivative.FindRoots();

                foreach (var it in extrema)
                    if (it >= 0.0 && it <= length)
                        AddExtremum(minX, maxX, roots2, start + it);

                var secondDerivative = firstDerivative.GetDerivative();

                // If root finding on the second derivative throws, that interval contributes no
                // inflection points.
                try
                {
                    extrema = secondDerivative.FindRoots();
                }
                catch
                {
                    extrema = new double[0];
                }

                foreach (var it in extrema)
                    if (it >= 0.0 && it <= length)
                        AddExtremum(minX, maxX, roots1, start + it);
            }

            // Item1 holds the extrema (first-derivative roots) and Item2 the inflection points
            // (second-derivative roots), both in global x.
            return new Tuple<double[], double[]>(roots2.ToArray(), roots1.ToArray());
        }

        /// <summary>
        /// Extrema split the spline into pieces, and the first piece whose end values bracket y is
        /// solved by FindZero, so when several x values match, the leftmost is returned.
        /// </summary>
        public double CalculateX(double y)
        {
            // Parameters are read as knot x values at 0..N followed by knot y values at N+1..2N+1,
            // with N the number of intervals.
            var x0 = this._spline.Parameters[0];
            var y0 = this._spline.Parameters[this._spline.NumberOfIntervals + 1];

            foreach (var xMax in Extrema)
            {
                var yMax = this._spline.ValueAt(xMax);

                // A product of the two differences at or below zero means y lies between the
                // piece's end values, for example y0=1, yMax=4, y=2 gives (-1)(2) < 0.
                if ((y0 - y) * (yMax - y) <= 0.0)
                {
                    return FunctionMath.FindZero(x => this._spline.ValueAt(x) - y, x0, xMax);
                }

                x0 = xMax;
                y0 = yMax;
            }

            var xN = this._spline.Parameters[this._spline.NumberOfIntervals];
            var yN = this._spline.Parameters[2 * this._spline.NumberOfIntervals + 1];

            if ((y0 - y) * (yN - y) <= 0.0)
            {
                return FunctionMath.FindZero(x => this._spline.ValueAt(x) - y, x0, xN);
            }

            var slope = this._spline.SlopeAt(xN);

            // Extrapolates right when y lies beyond yN in the direction the end slope heads.
            // Example: yN=5, slope 2, y=7 gives (5-7)*2 = -4 < 0, and x is solved from the tangent
            // line's constant and slope terms.
            if ((yN - y) * slope < 0.0)
            {
                var polynomial = this._spline.TangentAt(xN);
                return (y - polynomial[0]) / polynomial[1];
            }

            x0 = this._spline.Parameters[0];
            y0 = this._spline.Parameters[this._spline.NumberOfIntervals + 1];
            var slopeX0 = this._spline.SlopeAt(x0);

            // Extrapolates left when y lies beyond y0 in the direction the tangent heads as x
            // decreases; a zero end slope fails both this test and the right-hand one.
            if ((y0 - y) * slopeX0 > 0.0)
            {
                var polynomial = this._spline.TangentAt(x0);
                return (y - polynomial[0]) / polynomial[1];
            }

            // NaN when y is neither inside the spline's range nor reachable along either end
            // tangent.
            return double.NaN;
        }

        public double CalculateY(double x)
        {
            // Inside the knot range the spline value is returned; outside it, the tangent line at
            // the nearer end is evaluated, giving linear extrapolation.
            var x0 = this._spline.Parameters[0];
            if (x < x0)
            {
                return this._spline.TangentAt(this._spline.Parameters[0]).ValueAt(x);
            }

            var xN = this._spline.Parameters[this._spline.NumberOfIntervals];

            if (x > xN)
            {
                return this._spline.TangentAt(xN).ValueAt(x);
            }

            return this._spline.ValueAt(x);
        }
    }
}
