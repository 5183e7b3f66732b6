/*
 * Splits points into the first and last halves by position. With an odd count the middle point is
 * in neither half: 5 points give 2 and 2.
 */
using System.Linq;

namespace CurveFits.Data
{
    public static class CurveFitDataSubSets
    {
        public static void SubsetLeftAndRight(this CurveFitData data, out CurveFitData left, out CurveFitData right)
        {
            var count = data.Count;
            var n = count/2;

            left = new CurveFitData(data.Take(n));
            right = new CurveFitData(data.Skip(count - n).Take(n));
        }
    }
}
