using System;
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;
using Extreme.Mathematics.LinearAlgebra;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// List of data points that give the XY and weight values used when
    /// fitting a curve.
    /// </summary>
    public class CurveFitData : List<CurveFitData.CurveFitDataPoint>
    {
        /// <summary>
        /// Immutable once built, so a point can be shared between several lists (sorted copies,
        /// halves, adjacent pairs) without one list changing another.
        /// </summary>
        public class CurveFitDataPoint
        {
            /// <summary>
            /// Value of x axis at this data point
            /// </summary>
            public double X { get; }

            /// <summary>
            /// Value of y axis at this data point
            /// </summary>
            public double Y { get; }

            /// <summary>
            /// Value of weighting to give to this data point
            /// </summary>
            public double Weight { get; }

            /// <summary>
            /// Create a new data point with all three values
            /// </summary>
            /// <param name="x">x axis value</param>
            /// <param name="y">y axis value</param>
            /// <param name="weight">weight to give this data point</param>
            public CurveFitDataPoint(double x, double y, double weight)
            {
                X = x;
                Y = y;
                Weight = weight;
            }

            /// <summary>
            /// Create a new data point defaulting the weight to 1.0.
            /// </summary>
            /// <param name="x">x axis value</param>
            /// <param name="y">y axis value</param>
            public CurveFitDataPoint(double x, double y) : this(x, y, 1.0)
            { }
        }

        /// <summary>
        /// Default constructor.  Empty list.
        /// </summary>
        public CurveFitData()
        { }

        /// <summary>
        /// Construct new list of points from an existing list
        /// </summary>
        /// <param name="points">list of points to initially assign</param>
        public CurveFitData(IEnumerable<CurveFitDataPoint> points)
        {
            // Adds points one by one in enumeration order, so a lazy query such as OrderBy is run
            // once here and the new list keeps that order.
            foreach (CurveFitDataPoint p in points)
            {
                Add(p);
            }
        }

        /// <summary>
        /// Get all the x axis values from this list
        /// </summary>
        public IEnumerable<double> X => this.Select(dp => dp.X);

        /// <summary>
        /// Get all the y axis values from this list
        /// </summary>
        public IEnumerable<double> Y => this.Select(dp => dp.Y);

        /// <summary>
        /// Get all the weight values from this list
        /// </summary>
        public IEnumerable<double> Weight => this.Select(dp => dp.Weight);

        /// <summary>
        /// Get all the xy values form this list
        /// </summary>
        public IEnumerable<Tuple<double, double>> XY => this.Select(dp => new Tuple<double, double>(dp.X, dp.Y));

        /// <summary>
        /// Convert x axis values into a vector for use as input to Extreme.Numerics.
        /// </summary>
        public DenseVector<double> XVector => Vector.Create(this.X.ToArray()); 
        
        /// <summary>
        /// Convert y axis values into a vector for use as input to Extreme.Numerics.
        /// </summary>
        public DenseVector<double> YVector => Vector.Create(this.Y.ToArray());

        /// <summary>
        /// Convert weight values into a vector for use as input to Extreme.Numerics.
        /// </summary>
        public DenseVector<double> WeightVector => Vector.Create(this.Weight.ToArray());

        /// <summary>
        /// Sort all the data points by x axis values (ascending).
        /// </summary>
        /// <returns>new list holding the sorted points</returns>
        public CurveFitData SortByX() => new CurveFitData(this.OrderBy(x => x.X));

        /// <summary>
        /// Where there are replicates then they are averaged at the specific
        /// x axis value.  The return list is free from weighting and all weights 
        /// are set to 1.0
        /// </summary>
        /// <param name="data">points to average</param>
        /// <returns>one averaged point per distinct x axis value</returns>
        public static CurveFitData AverageReplicatesNoWeights(CurveFitData data)
        {
            // Groups by exact double equality, so 1.0 and 1.0000001 stay separate points; output
            // order follows first appearance of each x, not sorted order.
            var ret = new CurveFitData();
            foreach (var dpa in data.GroupBy(key => key.X))
            {
                double X = dpa.Key;
                // Example: points (2, 4), (2, 6) and (3, 5) give (2, 5) and (3, 5), each with
                // weight 1.0, whatever the input weights were.
                double avgY = dpa.Select(y => y.Y).Average();
                ret.Add(new CurveFitDataPoint(X, avgY));
            }
            return ret;
        }

        /// <summary>
        /// Convert input data set to a list of adjacent pairs of CurveFitDataPoints.
        /// </summary>
        /// <remarks>
        /// Where there are N points in inpute then the return will contain N-1 adjacent
        /// pairs.
        /// </remarks>
        /// <param name="input">Ordered list of points</param>
        /// <returns>List of adjacent pairs</returns>
        public static IEnumerable<CurveFitDataPoint[]> ToAdjacentPointPairs(CurveFitData input)
        {
            // Zips the list shifted by one against itself, so points 0,1,2 give pairs [0,1] and
            // [1,2]; an empty or single-point list gives no pairs. The enumeration is lazy, so it
            // reflects the list when iterated.
            return input.Skip(1).Zip(input, (second, first) => new[] { first, second });
        }

        /// <summary>
        /// Same as ToAdjacentPointPairs but this version is for pulling out
        /// adjacent pairs from this CurveFitData object.
        /// </summary>
        public IEnumerable<CurveFitDataPoint[]> ToAdjacentPointPairs()
        {
            return ToAdjacentPointPairs(this);
        }
    }
}
