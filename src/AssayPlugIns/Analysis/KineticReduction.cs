using System;
using System.Collections.Generic;
using System.Linq;
using AssayPlugIns.Utility.LinqExtensions;
using AssayRun;
using NormeRex.Data.Helpers;

namespace AssayPlugIns.Analysis
{
    public class KineticReduction
    {

        /// <summary>
        /// Cycles are numbered from 1, so three readings give cycles 1, 2, 3.
        /// </summary>
        private static List<int> CreateContiguousCycles(List<double> measurements)
        {
            return Enumerable.Range(1, measurements.Count).ToList();
        }

        private static IEnumerable<Tuple<double, double>> MakeXYPointTuple(List<int> cycleNums, List<double> measurements)
        {
            // The cycle list and the reading list must pair up one to one.
            if (cycleNums.Count != measurements.Count)
                throw new ArgumentException();
            for (int i = 0; i < cycleNums.Count; i++)
                yield return new Tuple<double, double>(cycleNums[i], measurements[i]);
        }

        public static ResultEndpoint CrossingPoint(List<double> measurements, double threshold, int slopeDirection, NumberFormattingOptions numberFormattingOptions)
        {
            // Cycle numbers run from 1 to measurements.Count
            var cycleNums = CreateContiguousCycles(measurements);
            return CrossingPoint(cycleNums, measurements, threshold, slopeDirection, numberFormattingOptions);
        }

        public static ResultEndpoint CrossingPoint(List<int> cycleNums, List<double> measurements, double threshold, int slopeDirection, NumberFormattingOptions numberFormattingOptions)
        {
            var dataXY = MakeXYPointTuple(cycleNums, measurements);
            return CrossingPoint(dataXY, threshold, slopeDirection, numberFormattingOptions);
        }

        public static ResultEndpoint CrossingPoint(IEnumerable<Tuple<double, double>> dataXY, double threshold, int slopeDirection, NumberFormattingOptions numberFormattingOptions)
        {

            // A crossing counts only when one reading is strictly below the threshold and the next
            // is strictly above it (strictly above, then below, for a negative slopeDirection). A
            // reading equal to the threshold breaks the pair.
            var crossingPoints =
                dataXY.AdjacentPairWhere((point1, point2) => slopeDirection < 0
                    ? point1.Item2 > threshold && point2.Item2 < threshold
                    : point1.Item2 < threshold && point2.Item2 > threshold);

            if (!crossingPoints.Any()) 
                return ResultEndpoint.CreateFlagged("Threshold not found");

            // The sequence is enumerated again by Any, Count and First, so a lazy source is walked
            // more than once.
            if (crossingPoints.Count() > 1) 
                return ResultEndpoint.CreateFlagged("Threshold crossed in more than one place ");

            Tuple<double, double> point1 = crossingPoints.First().Item1;
            Tuple<double, double> point2 = crossingPoints.First().Item2;
            // Interpolates linearly between the two readings to find the cycle where the threshold
            // is met.
            double xUsingLinearInterpolation = point1.Item1 + (threshold - point1.Item2) * (point2.Item1 - point1.Item1) / (point2.Item2 - point1.Item2);
            return new ResultEndpoint(xUsingLinearInterpolation, numberFormattingOptions);
        }
    }
}
