/*
 * Keeps a fitted cubic spline with its smoothing statistics and evaluates it forward and inverse.
 * CalculateY continues the spline linearly along the end tangents outside the knot range.
 * CalculateX brackets y on the stretches between stored extrema, falling back to inverting an end
 * tangent. FindSpecialPoints and AddInnerPoints find interior extrema and inflection points from
 * the per-interval polynomials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using Extreme.Mathematics.Calculus;
using Extreme.Mathematics.Curves;
using Extreme.Mathematics.Optimization;

namespace CurveFits.Fits.CubicSpline.AutoSmoothed
{
    public class AutomaticSmoothedSplineGenerator
    {
        private int iterations;
        private int maxInflectionPoints = 1;
        private int maxExtrema = 0;
        private int maxIterations = int.MaxValue;
        private Extreme.Mathematics.Curves.CubicSpline result;
        private double smoothingFactor;
        private double smoothingIncrement = 0.0;
        /// <summary>
        /// Points closer than this count as the same point, and a point must lie at least this far
        /// inside the domain ends.
        /// </summary>
        private static double tolerance = 1.4901161193847656E-08;
        private double rootMeanSquare;
        private double[] extrema;
        private double[] inflectionPoints;

        public int MaxInflectionPoints
        {
            get
            {
                return maxInflectionPoints;
            }
            set
            {
                if (value < 0) throw new System.ArgumentOutOfRangeException("value");
                maxInflectionPoints = value;
            }
        }

        public int MaxExtrema
        {
            get
            {
                return maxExtrema;
            }
            set
            {
                if (value < 0) throw new System.ArgumentOutOfRangeException("value");
                maxExtrema = value;
            }
        }

        public int MaxIterations
        {
            get
            {
                return maxIterations;
            }
            set
            {
                if (value < 1) throw new System.ArgumentOutOfRangeException("value");
                maxIterations = value;
            }
        }

        public double SmoothingIncrement
        {
            get
            {
                return smoothingIncrement;
            }
            set
            {
                if (value <= 0.0) throw new System.ArgumentOutOfRangeException("SmoothingIncrement not set");
                smoothingIncrement = value;
            }
        }

        /// <summary>
        /// Skips values near either domain end or near the last value added, so a root shared by
        /// adjacent intervals at their common knot is kept once; with domain 0..10, 5 is added and
        /// a later 5 + 1e-9 is skipped.
        /// </summary>
        private static void AddInnerPoints(double xMin, double xMax, List<double> list, double value)
        {
            if (value < xMin + tolerance || value > xMax - tolerance)
                return;
            if (list.Count > 0 && System.Math.Abs(list[list.Count - 1] - value) < tolerance)
                return;
            list.Add(value);
        }

        /// <summary>
        /// Each interval's polynomial is local, with roots measured from the interval start, so
        /// only roots between 0 and the interval width are kept and shifted by that start.
        /// First-derivative roots fill the first array, second-derivative roots the second.
        /// </summary>
        private static Tuple<double[], double[]> FindSpecialPoints(Extreme.Mathematics.Curves.CubicSpline spline)
        {
            var list1 = new List<double>();
            var list2 = new List<double>();
            var xMin = spline.GetXValue(0);
            var xMax = spline.GetXValue(spline.NumberOfIntervals);
            for (int index1 = 0; index1 < spline.NumberOfIntervals; ++index1)
            {
                var xValue = spline.GetXValue(index1);
                var num1 = spline.GetXValue(index1 + 1) - xValue;
                Extreme.Mathematics.Curves.Curve curve = spline.GetIntervalPolynomial(index1, true).GetDerivative();
                foreach (var x in curve.FindRoots())
                {
                    if (x < 0.0 || x > num1)
                    {
                    }
                    else
                        AddInnerPoints(xMin, xMax, list1, xValue + x);
                }
                Extreme.Mathematics.Curves.Curve function = curve.GetDerivative();
                foreach (var x in function.FindRoots())
                {
                    if (x < 0.0 || x > num1)
                    {
                    }
                    else
                        AddInnerPoints(xMin, xMax, list2, xValue + x);
                }
            }
            return new Tuple<double [], double []>(list1.ToArray(), list2.ToArray());
        }

        public int IterationsNeeded
        {
            get
            {
                return iterations;
            }
        }

        public double RootMeanSquare
        {
            get
            {
                return rootMeanSquare;
            }
        }

        public double SmoothingFactor
        {
            get
            {
                return smoothingFactor;
            }
        }

        public double[] InflectionPoints
        {
            get
            {
                return inflectionPoints;
            }
        }

        public double[] Extrema
        {
            get
            {
                return extrema;
            }
        }

        /// <summary>
        /// Treats Parameters as knot x values at 0..N followed by knot y values at N+1..2N+1, and
        /// expects extrema ascending. FindZero runs on the first stretch whose end values bracket
        /// y, so the leftmost solution wins.
        /// </summary>
        public double CalculateX(double y)
        {
            var a = result.Parameters[0];
            var b = result.Parameters[result.NumberOfIntervals + 1];

            for (var i = 0; i < extrema.Length; i++)
            {
                var extremum = extrema[i];
                var value = result.ValueAt(extremum);
                if ((b - y)*(value - y) <= 0.0)
                {
                    return Extreme.Mathematics.FunctionMath.FindZero(z => result.ValueAt(z) - y, a, extremum);
                }
                a = extremum;
                b = value;
            }

            var c = result.Parameters[result.NumberOfIntervals];
            var d = result.Parameters[2 * result.NumberOfIntervals + 1];
            if ((b - y)*(d - y) <= 0.0)
            {
                return Extreme.Mathematics.FunctionMath.FindZero(z => result.ValueAt(z) - y, a, c);
            }
            // Past the right end the tangent applies when y lies beyond d the way the slope heads,
            // e.g. d 5, slope -2, y 3 gives (5-3)*(-2) < 0, so x = (y - c0)/c1.
            if ((d - y)*result.SlopeAt(c) < 0.0)
            {
                var coefficients = (result.TangentAt(c));
                return (y - coefficients[0])/coefficients[1];
            }
            a = result.Parameters[0];
            b = result.Parameters[result.NumberOfIntervals + 1];
            // Mirrors the right-end test: b 1, slope 2, y -1 gives (1-(-1))*2 = 4 > 0, so y is
            // reached left of the first knot; otherwise NaN.
            if ((b - y)*result.SlopeAt(a) > 0.0)
            {
                var coefficients = result.TangentAt(a);
                return (y - coefficients[0])/coefficients[1];
            }
            return double.NaN;
        }

        /// <summary>
        /// Outside the knots the value comes from the end tangent line, e.g. value 2 and slope 3 at
        /// the last knot b give 2 + 3*(x - b).
        /// </summary>
        public double CalculateY(double x)
        {
            double a = result.Parameters[0];
            if (x < a)
                return result.TangentAt(result.Parameters[0]).ValueAt(x);
            double b = result.Parameters[result.NumberOfIntervals];
            if (x > b)
                return result.TangentAt(b).ValueAt(x);
            return result.ValueAt(x);
        }
    };
}
