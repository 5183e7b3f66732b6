/*
 * Stores calibration points as a list of immutable x, y, weight triples and offers column views,
 * vector copies, sorting, replicate averaging and neighbour pairing over them. The column
 * properties are lazy LINQ projections over the current contents. The vector properties copy those
 * contents into new arrays at the moment they are read.
 */
using System.Collections.Generic;
using System.Linq;
using Extreme.Mathematics;

namespace CurveFits
{
    public class CurveFitData : List<CurveFitData.CurveFitDataPoint>
    {
        public CurveFitData()
        {
        }

        public CurveFitData(IEnumerable<CurveFitDataPoint> points)
        {
            foreach (var point in points)
            {
                Add(point);
            }
        }

        public IEnumerable<double> X
        {
            get { return this.Select(point => point.X); }
        }

        public IEnumerable<double> Y
        {
            get { return this.Select(point => point.Y); }
        }

        public IEnumerable<double> Weight
        { 
            get { return this.Select(point => point.Weight); }
        }

        public IEnumerable<System.Tuple<double, double>> XY
        {
            get { return this.Select(p=>new System.Tuple<double, double>(p.X,p.Y)); }
        } 

        public Vector XVector
        {
            // Each read builds a fresh array from the current points, so later changes to the list
            // do not reach a vector already taken.
            get { return Vector.Create(X.ToArray()); }
        }

        public Vector YVector
        {
            get { return Vector.Create(Y.ToArray()); }
        }

        public Vector WeightVector
        {
            get { return Vector.Create(Weight.ToArray()); }
        }

        public CurveFitData SortByX()
        {
            // OrderBy is a stable sort, so points with equal X keep their original relative order.
            // The result is a new list holding the same point objects, and this list is left as it
            // was.
            return new CurveFitData(this.OrderBy(x => x.X));
        }

        public static CurveFitData AverageReplicatesNoWeights(CurveFitData data)
        {
            var results = new CurveFitData();

            // Groups by exact double equality of X, in order of first appearance. Each group's Y
            // values are averaged unweighted, and every result point gets weight 1.0. Example:
            // (1,2), (1,4), (2,5) gives (1,3), (2,5).
            var grouped = data.GroupBy(p => p.X);

            foreach (var group in grouped)
            {
                var key = group.Key;
                var averagedY = group.Select(point=>point.Y).Average();
                results.Add(new CurveFitDataPoint(key, averagedY));
            }

            return results;
        }

        public static IEnumerable<CurveFitDataPoint[]> ToAdjacentPointPairs(CurveFitData input)
        {
            // Zipping the list shifted by one against itself pairs each point with its successor:
            // [p0,p1], [p1,p2] and so on. That gives Count-1 pairs, and none for fewer than two
            // points.
            return input
                .Skip(1)
                .Zip(input, (second, first) => new[] { first, second });
        }

        public IEnumerable<CurveFitDataPoint[]> ToAdjacentPointPairs()
        {
            return ToAdjacentPointPairs(this);
        }

        public class CurveFitDataPoint
        {
            private readonly double _x;
            private readonly double _y;
            private readonly double _weight;

            /// <summary>
            /// Weight defaults to 1.0 through the two-argument constructor; none of the values can
            /// change after construction.
            /// </summary>
            public CurveFitDataPoint(double x, double y, double weight)
            {
                _x = x;
                _y = y;
                _weight = weight;
            }

            public CurveFitDataPoint(double x, double y) : this(x, y, 1.0)
            {
            }

            public double X
            {
                get
                {
                    return _x;
                }
            }

            public double Y
            {
                get
                {
                    return _y;
                }
            }

            public double Weight { get { return _weight; } }
        }        
    }
}
