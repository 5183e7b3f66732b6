/*
 * Extension methods that compute statistics over a sample's position values. Each statistic works
 * from the significant values, meaning entries that are neither flagged nor NaN. Average and
 * accuracy return NaN when no such values remain, and CV and standard error return NaN when fewer
 * than two remain.
 */
namespace NormeRex.Analysis.SampleTable
{
    using Data;
    using PlugIns.Expressions;
    using System.Linq;

    public static class SampleValuesExtensions
    {
        public static Variable GetVariable(this IPositionValue value)
            => new Variable(value.Value, value.IsFlagged);

        public static Variable GetAverageVar(this ISampleValues values)
        {
            // All is true for an empty collection, so no values gives a flagged NaN; unflagged
            // values that are all NaN instead give an unflagged NaN.
            if (values
                .All(positionValue
                    => positionValue.IsFlagged))
                return new Variable(double.NaN, true);
            return new Variable(GetAverage(values), false);
        }
        public static double GetAverage(this ISampleValues values)
        {
            var doubles = GetSignificantValues(values);
            if (!doubles.Any())
                return double.NaN;
            return doubles.Average();
        }

        public static double GetPercentageCV(this ISampleValues values)
        {
            var doubles = GetSignificantValues(values);
            // A spread can't be estimated from a single value, so one or zero values give NaN.
            if (doubles.Length < 2) return double.NaN;
            return StatisticHelpers.SamplePercentageCV(doubles);
        }

        /// <summary>
        /// The sample's Parameter is compared with the average; a NaN average is passed on to the
        /// helper unchanged.
        /// </summary>
        public static double GetAccuracy(this ISampleValues values)
            => StatisticHelpers.SampleAccuracy(values.Parameter,
                                               values.GetAverage());
        public static double GetStandardError(this ISampleValues values)
        {
            var doubles = GetSignificantValues(values);
            if (doubles.Length < 2) return double.NaN;
            return StatisticHelpers.SampleStandardError(doubles);
        }

        /// <summary>
        /// A new array is built on each call, so the methods above each re-filter the values.
        /// </summary>
        public static double[] GetSignificantValues(this ISampleValues values)
            => values.Where(positionValue 
                    => !positionValue.IsFlagged
                    && !double.IsNaN(positionValue.Value))
                .Select(positionValue
                    => positionValue.Value)
                .ToArray();
    }
}
