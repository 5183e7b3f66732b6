/*
 * Provides descriptive statistics over sequences of doubles as extension methods, plus a
 * percentage accuracy and a least-squares line fit. Standard deviation, coefficient of variation
 * and standard error are all computed through the two variance methods. The selector overloads
 * project each item to a double first. Most methods enumerate the source several times, so a lazy
 * sequence is evaluated again on each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data
{
    public static class StatisticHelpers
    {
        /// <summary>
        /// Divides the squared deviations by count minus one: for {2,4,6} the mean is 4, the
        /// squares sum to 8, and the result is 4. An empty source passes the count check, but
        /// Average then throws InvalidOperationException.
        /// </summary>
        public static double SampleVariance(this IEnumerable<double> source)
        {
            if (source == null)
                throw new ArgumentNullException();

            var count = source.Count();
            if (count == 1)
                throw new ArgumentException("Cannot find SampleVariance of 1 item");

            var avg = source.Average();
            return source.Aggregate(0.0, (total, value) => total + (value - avg) * (value - avg)) / (count - 1);
        }

        /// <summary>
        /// Divides by the full count instead, so {2,4,6} gives 8 / 3, about 2.67.
        /// </summary>
        public static double PopulationVariance(this IEnumerable<double> source)
        {
            if (source == null)
                throw new ArgumentNullException();

            var avg = source.Average();          
            return source.Aggregate(0.0, (total, value) => total + (value - avg) * (value - avg)) / source.Count();
        }

        public static double SampleStandardDeviation(this IEnumerable<double> source)
        {
            return Math.Sqrt(SampleVariance(source));
        }

        public static double SampleStandardDeviation<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return SampleStandardDeviation(source.Select(selector));
        }

        public static double PopulationStandardDeviation(this IEnumerable<double> source)
        {
            return Math.Sqrt(PopulationVariance(source));
        }

        public static double PopulationStandardDeviation<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return PopulationStandardDeviation(source.Select(selector));
        }

        public static double SamplePercentageCV(this IEnumerable<double> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            var avg = source.Average();

            // A zero mean would divide by zero, so 0 is returned instead; otherwise {2,4,6} gives
            // 100 * 2 / 4 = 50.
            if (avg == 0)
                return 0;

            var sd = SampleStandardDeviation(source);

            return 100 * sd / avg;
        }

        /// <summary>
        /// Gives calculatedValue as a percentage of value: a value of 50 and a calculated value of
        /// 45 give 90.
        /// </summary>
        public static double SampleAccuracy(double value, double calculatedValue)
        {
            return calculatedValue / value * 100;
        }

        public static double SampleStandardError(this IEnumerable<double> source)
        {
            var count = source.Count();

            // Fewer than two values return 0 and never reach SampleVariance, which throws for a
            // single item.
            if (count < 2)
                return 0;

            var sd = SampleStandardDeviation(source);
            return sd / Math.Sqrt(count);
        }

        public static double Median<T>(this IEnumerable<T> source) where T : struct
        {
            T[] sortedArray = source is T[] ? (T[])source : source.ToArray();
            int count = sortedArray.Count();

            if (count == 0)
                throw new ArgumentException();

            // Sorts a copy and leaves the input unchanged. For {3,1,4,2}, half is 2, so the middle
            // values 2 and 3 average to 2.5.
            var orderedArray = sortedArray.OrderBy(n => n).ToArray();
            var half = count / 2;

            double element = Convert.ToDouble(orderedArray.ElementAt(half));

            if (count % 2 == 0)
                return (Convert.ToDouble(orderedArray.ElementAt(half - 1)) + element) / 2;

            return element;
        }

        /// <summary>
        /// Fits y = gradient * x + intercept by least squares and returns the two values in that
        /// order. For x {1,2,3} and y {2,4,6}, denom is 42 - 36 = 6, the gradient is (84 - 72) / 6
        /// = 2 and the intercept is 0.
        /// </summary>
        public static Tuple<double, double> LinearRegression(double[] x, double[] y)
        {
            var xLength = x.Count();
            var yLength = y.Count();

            if (xLength != yLength)
                throw new ArgumentException("Different number of x and y values");

            var sumX = x.AsEnumerable().Sum();
            var sumY = y.AsEnumerable().Sum();
            var sumsqrX = x.Select(i => i * i).Sum();
            var sumxy = x.Zip(y, (xx, yy) => xx * yy).Sum();

            var denom = (xLength * sumsqrX - (sumX * sumX)); 
            var gradient = (xLength * sumxy - sumX * sumY) / denom;
            var intercept = (sumY - gradient * sumX) / xLength;

            return Tuple.Create(gradient, intercept);
        } 
    }
}
