/*
 * Parses a CSV string into numbers with StringHelpers.SplitCsvAsDouble and pairs consecutive
 * values into FitPoints, so "1,2,3,4" gives points built from (1,2) and (3,4).
 */
using System;
using System.Collections.Generic;
using QuavaRia;

namespace AssayPlugIns.Analysis
{
    public static class FitPointFactory
    {
        public static IEnumerable<FitPoint> CreateFromCsv(string csv)
        {
            // As this is an iterator, both checks run only once enumeration begins, not at the
            // call.
            if (string.IsNullOrEmpty(csv))
            {
                throw new ArgumentNullException();
            }
            double[] pointData = StringHelpers.SplitCsvAsDouble(csv);
            int length = pointData.Length;
            if (length % 2 == 1)
            {
                throw new ArgumentException("The CSV list contains an odd number of data points");
            }
            for (int i = 0; i < length; i += 2)
            {
                var point = new FitPoint(pointData[i], pointData[i + 1]);
                yield return point;
            }
        }
    }
}
