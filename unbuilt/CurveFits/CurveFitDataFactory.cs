/*
 * Builds CurveFitData from parallel x and y arrays, or from text that lists x and y values in
 * turn; whitespace text is turned into CSV and then parsed like the CSV form.
 */
using CurveFits.Utility;
using System;

namespace CurveFits
{
    public class CurveFitDataFactory
    {
        /// <summary>
        /// Both arrays must have the same length and hold at least two values; point i pairs x[i]
        /// with y[i].
        /// </summary>
        public static CurveFitData FromDouble(double[] x, double[] y)
        {
            var data = new CurveFitData();
            if (x.Length != y.Length)
            {
                throw new ArgumentException("There must be an equal number of x and y values.");
            }
            if (x.Length < 2)
            {
                throw new ArgumentException("There must be at least 2 data points.");
            }
            for (int i = 0; i < x.Length; i++)
            {
                data.Add(
                    new CurveFitData.CurveFitDataPoint(x[i], y[i])
                );
            }
            return data;
        }

        /// <summary>
        /// Values alternate x and y, so "1,2,3,4" yields (1,2) and (3,4); an odd count throws, and
        /// null or empty text throws ArgumentNullException.
        /// </summary>
        public static CurveFitData FromCsvXY(string csv)
        {
            if (string.IsNullOrEmpty(csv))
            {
                throw new ArgumentNullException();
            }
            var ary = StringSplit.SplitCsvAsDouble(csv);
            int len = ary.Length;
            if (len % 2 == 1)
            {
                throw new ArgumentException("The CSV list contains an odd number of data points");
            }
            var data = new CurveFitData();
            for (int i = 0; i < len; i = i + 2)
            {
                data.Add(
                    new CurveFitData.CurveFitDataPoint(ary[i], ary[i + 1])
                );
            }
            return data;
        }

        public static CurveFitData FromWhitespaceStringXY(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentNullException();
            }
            var csv = StringSplit.WhitespaceStringToCsv(s);
            return FromCsvXY(csv);
        }
    }
}
