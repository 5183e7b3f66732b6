using System;
using System.Collections.Generic;
using System.Linq;
using AssayPlugIns.Data;
using AssayPlugIns.Utility.CurveFits;

namespace AssayPlugIns.Utility.Kinetic
{
    /// <summary>
    /// Static helpers that turn one well's kinetic readings into sliding-window slopes, find the
    /// steepest window and locate where the readings cross a given level.
    /// </summary>
    class KineticAnalysis
    {
        /// <summary>
        /// Fits a straight line to each window of numRegressionPoints consecutive points and
        /// records its slope at the window's mean X. The loop runs numCycles - numRegressionPoints + 1
        /// times, so the window starting at the last possible point is included; 10 cycles with
        /// 2 points gives 9 slopes. If numRegressionPoints is more than numCycles, the result
        /// is empty.
        /// </summary>
        public static XYPointList CalculateSlopes(KineticDataForPosition pos, int numRegressionPoints)
        {
            int numCycles = pos.NumCycles;
            var newX = new List<double>();
            var newY = new List<double>();

            for (int i = numCycles - numRegressionPoints, ii = 0; ii <= i; ii++)
            {
                var x = new List<double>();
                var y = new List<double>();

                for (int j = 0; j < numRegressionPoints; j++)
                {
                    x.Add(pos[ii + j].X);
                    y.Add(pos[ii + j].Y);
                }

                Tuple<double, double> regVals = Regression.Linear(x.ToArray(), y.ToArray());
                double slope = regVals.Item1;
                newY.Add(slope);

                // The slope is placed at the window's mean X, so with a 2-point window over cycles
                // 3 and 4 it sits at 3.5.
                double averageX = x.Average();
                newX.Add(averageX);
            }

            return new XYPointList(newX, newY);
        }

        /// <summary>
        /// Wraps the slope curve as a well with the same position, so the slope analysis can be run
        /// on it again to get the change in slope.
        /// </summary>
        public static KineticDataForPosition CalculateSlopesAsKineticDataForPosition(KineticDataForPosition pos, int numRegressionPoints)
        {
            return new KineticDataForPosition(pos.Position, CalculateSlopes(pos, numRegressionPoints));
        }

        /// <summary>
        /// Returns the first window with the highest slope. An empty slope list makes Max throw, so
        /// the well needs at least numRegressionPoints cycles.
        /// </summary>
        public static MaxSlopeResult CalculateMaxSlope(KineticDataForPosition pos, int numRegressionPoints)
        {
            XYPointList list = CalculateSlopes(pos, numRegressionPoints);

            double maxY = list.Y.Max();
            // IndexOf returns the first match, so a tie resolves to the earliest X.
            int indexOfMaxY = list.Y.IndexOf(maxY);
            double xAtMaxY = list.X.ElementAt(indexOfMaxY);
            var maxResult = new MaxSlopeResult(pos.Position, maxY, indexOfMaxY, xAtMaxY);

            return maxResult;
        }

        /// <summary>
        /// Lazily yields the X values where the readings reach y, in cycle order. An exact match
        /// within 1e-9 returns that point's X; a strict crossing between two points returns the
        /// midpoint of their X values, not an interpolated value.
        /// </summary>
        public static IEnumerable<double> CalculateXCrossingPointsForY(KineticDataForPosition pos, double y)
        {
            for (int i = 0; i < pos.NumCycles - 1; i++)
            {
                double x1 = pos[i].X;
                double y1 = pos[i].Y;
                double x2 = pos[i + 1].X;
                double y2 = pos[i + 1].Y;

                if (Math.Abs(y - (double)y1) < 0.000000001)
                {
                    yield return x1;
                    continue;
                }
                if (Math.Abs(y - (double)y2) < 0.000000001)
                {
                    yield return x2;
                    // Skips the next segment, whose first point is this match, so the same point
                    // is not yielded twice.
                    i++;
                    continue;
                }

                // Segments with equal Y values yield nothing unless one of them matched exactly
                // above.
                if (y1 > y2)
                {
                    if ((y > y2) && (y < y1))
                    {
                        yield return (x1 + x2) / 2;
                    }
                }
                else if (y1 < y2)
                {
                    if ((y > y1) && (y < y2))
                    {
                        yield return (x1 + x2) / 2;
                    }
                }
            }
        }

        /// <summary>
        /// Immutable result of CalculateMaxSlope for one well.
        /// </summary>
        public class MaxSlopeResult
        {
            readonly int _position;
            readonly double _maxSlope;
            readonly int _indexOfMaxSlope;
            readonly double _xAtMaxSlope;

            public int Position
            {
                get { return _position; }
            }

            public double MaxSlope
            {
                get { return _maxSlope; }
            }

            public int IndexOfMaxSlope
            {
                get { return _indexOfMaxSlope; }
            }

            public double XAtMaxSlope
            {
                get { return _xAtMaxSlope; }
            }

            /// <summary>
            /// Creates a KineticReadingsMaxSlopeResult.
            /// </summary>
            /// <param name="position">position number [1..n] of the well in the RawDataRead KineticCoordinateData container</param>
            /// <param name="maxSlope">maximum y value one the slope spoint</param>
            /// <param name="indexOfMaxSlope">index of the mac slope point, starting from the second point.</param>
            /// <param name="xAtMaxSlope">x value corresponding to the max slope</param>
            public MaxSlopeResult(int position, double maxSlope, int indexOfMaxSlope, double xAtMaxSlope)
            {
                _position = position;
                _maxSlope = maxSlope;
                _indexOfMaxSlope = indexOfMaxSlope;
                _xAtMaxSlope = xAtMaxSlope;
            }

            /// <summary>
            /// Vertical chart line at the max-slope X, from 0 up to maxY.
            /// </summary>
            public ChartLine ToChartLine(double maxY)
            {
                return ChartLine.VerticalLine(XAtMaxSlope, 0, maxY);
            }
        }

        /// <summary>
        /// Returns the last crossing X, or NaN when there are none or fewer than minimumRequired. A
        /// minimumRequired of 0 or less accepts a single crossing.
        /// </summary>
        public static double CalculateLastXCrossingPointsForY(KineticDataForPosition pos, double y, int minimumRequired = 0)
        {
            var xValues = CalculateXCrossingPointsForY(pos, y).ToArray();
            
            if (xValues.Any())
            {
                if (minimumRequired > 0)
                {
                    int numValues = xValues.Count();
                    if (numValues < minimumRequired)
                        return double.NaN;
                }
                return xValues.Last();
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Horizontal line from X = 0 to the crossing at height y, or null when the crossing is NaN
        /// so callers can skip it.
        /// </summary>
        public static ChartLine CrossingPointXToChartLine(KineticDataForPosition pos, double xCrossingPoint, double y)
        {
            return !double.IsNaN(xCrossingPoint) 
                ? new ChartLine(0, y, xCrossingPoint, y)
                : null;
        }
    }
}
