/*
 * Serializes fitted line points to text, rounding each x and y to 7 significant figures through
 * NumberFormatting. One method emits {x:…,y:…} objects and the other emits bare x,y pairs. Both
 * join with commas, and empty input yields an empty string.
 */
using System;
using System.Linq;

namespace NormeRex.CurveFits.Utility
{
    public static class LinePointsString
    {
        public static string LinePointsToPointsXYString(
            System.Collections.Generic.IEnumerable<System.Tuple<double, double>> fitLinePoints)
        {
            // The first projection keeps the tuple as point, so the second reads y from
            // p.point.Item2 and the last reads x through p.point.xSignificantFigures.
            var linePointsString = fitLinePoints
                .Select(
                    p => new
                    {
                        point = p,
                        xSignificantFigures = NumberFormatting.SignificantFigures(p.Item1, 7)
                    })
                .Select(
                    p => new
                    {
                        point = p,
                        ySignificantFigures = NumberFormatting.SignificantFigures(p.point.Item2, 7)
                    })
                .Select(p => $"{{x:{p.point.xSignificantFigures},y:{p.ySignificantFigures}}}");
            // Create a string of values. Each value is separated by commas in a set of curly brackets
            return string.Join(",", linePointsString);
        }

        public static string LinePointsToPointsCsv(
            System.Collections.Generic.IEnumerable<System.Tuple<double, double>> fitLinePoints)
        {
            var linePointsString = fitLinePoints
                .Select(
                    p => new
                    {
                        point = p,
                        xSignificantFigures = NumberFormatting.SignificantFigures(p.Item1, 7)
                    })
                .Select(
                    p => new
                    {
                        point = p,
                        ySignificantFigures = NumberFormatting.SignificantFigures(p.point.Item2, 7)
                    })
                .Select(p => $"{p.point.xSignificantFigures},{p.ySignificantFigures}");
            // Pairs and values share one comma separator, so points (1,2),(3,4) flatten to a shape
            // like 1,2,3,4 and consumers must split by position.
            return string.Join(",", linePointsString);
        }
    }
}
