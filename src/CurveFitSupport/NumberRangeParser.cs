/*
 * Turns comma-separated text, or a list of strings, into the smallest and largest number found. It
 * returns false and sets both outputs to NaN when no number remains.
 */
using NormeRex.CurveFits.Utility;
using System.Collections.Generic;
using System.Linq;

namespace CurveFitSupport {
    internal class NumberRangeParser {
        internal static bool ParseRange(string text, bool positiveOnly, out double min, out double max) {
            // Spaces are removed before splitting, so "1, 2" gives two entries.
            return ParseRange(text.SplitCsvAsString(true), positiveOnly, out min, out max);
        }
        internal static bool ParseRange(IEnumerable<string> values, bool positiveOnly, out double min, out double max) {
            // Only the exact text "NaN" is skipped. Any other non-numeric entry, including the
            // empty entry a trailing comma leaves, makes double.Parse throw.
            var filtered = values
                .Where(value => value != "NaN");
            if (!filtered.Any()) {
                min = max = double.NaN;
                return false;
            }
            var numbers = filtered
                .Select(double.Parse)
                .ToArray();
            if (positiveOnly) {
                // Zero and negative values are dropped, so "-1,0,3,5" gives min 3 and max 5.
                numbers = numbers.Where(number => number > 0).ToArray();
            }
            if (numbers.Any() == false) {
                min = max = double.NaN;
                return false;
            }
            min = numbers.Min();
            max = numbers.Max();
            return true;
        }
    }
}
