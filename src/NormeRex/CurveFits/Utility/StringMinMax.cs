/*
 * Finds the smallest and largest numeric prediction results, taken either as CSV text or as
 * separate strings, after dropping entries the comparer matches against "NaN".
 */
using System.Collections.Generic;
using System.Linq;
using CurveFitSupport;

namespace NormeRex.CurveFits.Utility
{
    public class StringMinMax
    {
        public static bool GetMinMax(string csvResults, out double predictMin, out double predictMax)
        {
            return GetMinMax(StringSplit.SplitCsvAsString(csvResults, true), out predictMin, out predictMax);
        }

        public static bool GetMinMax(IEnumerable<string> predictResults, out double predictMin, out double predictMax)
        {
            var numericResults = predictResults.Where(result => StringInequalityComparer.IsNotEqual(result, "NaN"));
            // If nothing is left, both outputs become NaN and false is returned. Otherwise every
            // remaining string must parse as a double, or double.Parse throws.
            if (!numericResults.Any())
            {
                predictMin = predictMax = double.NaN;
                return false;
            }

            var values = numericResults.Select(double.Parse).ToArray();
            predictMin = values.Min();
            predictMax = values.Max();
            return true;
        }
    }
}
