/*
 * Finds the largest and smallest X and Y in a data set and, for each of these four extremes, the
 * other coordinate of the first point that reaches it. The constructor computes every value once,
 * and the properties read them back.
 */
using NormeRex.CurveFits;
using NormeRex.CurveFits.Utility;
using NormeRex.CurveFits.Data;
using System.Linq;

namespace CurveFitSupport {
    internal class DataExtents {
        readonly double maxY;
        readonly double minY;
        readonly double maxX;
        readonly double minX;
        readonly double yAtMinX;
        readonly double yAtMaxX;
        readonly double xAtMinY;
        readonly double xAtMaxY;

        internal DataExtents(CurveFitData data) {
            maxY = data.Y.Max();
            minY = data.Y.Min();
            maxX = data.X.Max();
            minX = data.X.Min();
            // These lookups read the properties, so they depend on the four fields above being set
            // first. Exact equality works because Min and Max return values taken from the data,
            // and First picks the earliest point when there is a tie.
            yAtMinX = data.XY.First(point => point.Item1 == MinX).Item2;
            yAtMaxX = data.XY.First(point => point.Item1 == MaxX).Item2;
            xAtMinY = data.XY.First(point => point.Item2 == MinY).Item1;
            xAtMaxY = data.XY.First(point => point.Item2 == MaxY).Item1;
        }
        internal double MaxY => maxY;
        internal double MinY => minY;
        internal double MaxX => maxX;
        internal double MinX => minX;
        internal double MinXy => yAtMinX;
        internal double MaxXy => yAtMaxX;
        internal double MinYx => xAtMinY;
        internal double MaxYx => xAtMaxY;
    }
}
