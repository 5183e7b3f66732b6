using System.Linq;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Extension methods for splitting a list of data points
    /// up into subsets
    /// </summary>
    public static class CurveFitDataSubSets
    {
        /// <summary>
        /// Split list of data points into two equal sub-sets taken from
        /// the left and the right.  If there are an odd number of points
        /// then the middle point is in neither sub-set.
        /// </summary>
        /// <param name="data">list of points to split</param>
        /// <param name="left">left sub-set</param>
        /// <param name="right">right sub-set</param>
        public static void SubsetLeftAndRight(this CurveFitData data,
            out CurveFitData left, out CurveFitData right)
        {
            int n = data.Count;
            // Integer division; example: 7 points give halfData 3, left = points 0-2, right =
            // points 4-6, and point 3 is dropped.
            int halfData = n / 2;
            left = new CurveFitData(data.Take(halfData));
            // Skipping n - halfData rather than halfData is what leaves the middle point out when
            // n is odd; with 0 or 1 point both halves are empty.
            right = new CurveFitData(data.Skip(n - halfData).Take(halfData));
        }
    }
}
