using System;
using System.Linq;
using NormeRex.CurveFits.Utility;

namespace NormeRex.CurveFits.Data
{
    /// <summary>
    /// Static methods to generate curve fit data lists.
    /// </summary>
    public class CurveFitDataFactory
    {
        /// <summary>
        /// All members are static; the instance constructor has no state to set up.
        /// </summary>
        public CurveFitDataFactory() { }

        /// <summary>
        /// Construct a curve fit data list from array of X and Y values.
        /// </summary>
        /// <param name="x">array of x axis values</param>
        /// <param name="y">array of y axis values</param>
        /// <returns>new list of data points</returns>
        public static CurveFitData FromDouble(double[] x, double[] y)
        {
            var dp = new CurveFitData();
            // Checked before the count test, so mismatched arrays report the length error even
            // when both are short.
            if (x.Length != y.Length)
            {
                throw new ArgumentException(
                    "There must be an equal number of x and y values.");
            }
            // The text parsing methods below do not apply this two-point minimum.
            if (x.Length < 2)
            {
                throw new ArgumentException(
                    "There must be at least 2 data points.");
            }
            for (int i = 0; i < x.Length; i++)
            {
                dp.Add(new CurveFitData.CurveFitDataPoint(x[i], y[i]));
            }
            return dp;
        }

        /// <summary>
        /// Construct a curve fit data list from a CSV string.  It is expected
        /// that the string contains an even number of data points.
        /// </summary>
        /// <param name="csv">even nubmer of double values as a CSV string</param>
        /// <returns>new list of data points</returns>
        public static CurveFitData FromCsvXY(string csv)
        {
            if (string.IsNullOrEmpty(csv))
            {
                throw new ArgumentNullException();
            }
            double[] arr = StringSplit.SplitCsvAsDouble(csv);
            int n = arr.Length;
            // An odd count would leave a final x without its y. Values are read as x,y pairs in
            // order, so "1,2,3,4" gives points (1,2) and (3,4).
            if (n % 2 == 1)
            {
                throw new ArgumentException(
                    "The CSV list contains an odd number of data points");
            }
            var dp = new CurveFitData();
            // Zero values pass the odd check and give an empty list.
            for (int i = 0; i < n; i += 2)
            {
                dp.Add(new CurveFitData.CurveFitDataPoint(arr[i], arr[i + 1]));
            }
            return dp;
        }

        /// <summary>
        /// Using whitespace character(s) as a delimiter, construct a 
        /// curve fit data list from the input string looking for
        /// an even number of values, i.e. x and y,
        /// </summary>
        /// <param name="s">curve xy data</param>
        /// <returns>new list of data points</returns>
        public static CurveFitData FromWhitespaceStringXY(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException();
            }
            // Whitespace is rewritten to commas and then parsed through the same CSV rules,
            // including the odd-count check.
            return FromCsvXY(StringSplit.WhitespaceStringToCsv(s));
        }
    }
}
