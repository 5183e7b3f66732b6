/*
 * Computes a mean, a sample standard deviation and a band of mean ± SD × SDLimits from an
 * observation set's included values, then reports the indexes of values that fall outside that
 * band. The constructor reads the settings and values, validates SDLimits, and computes the
 * statistics only when there are at least two values. With fewer values DataRange stays null and
 * GetReportIndexes returns an empty array. Subclasses may override the target value, the SD and
 * the validation; these overrides run during base construction, before any derived constructor
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.QualityControl.Reports;

namespace Charts
{
    internal abstract class ChartAxisInfo : ObservationEvaluatorBase, IReportElementSource
    {
        /// <summary>
        /// Tolerance for treating SDLimits as zero, both when building the range and when
        /// validating it.
        /// </summary>
        private const double zero = 1e-6;
        private readonly ObservationSettings settings;
        private readonly double[] evaluationResults;
        private readonly double mean;
        private readonly double sd;
        /// <summary>
        /// Stays null unless the constructor saw two or more values.
        /// </summary>
        private AxisRange dataRange;

        public abstract IEnumerable<BaseReportElement> GetReportElements(ReportStyle reportStyle);

        protected ChartAxisInfo(ObservationSet parameters) : base(parameters)
        {
            var observationSettings = parameters.ObservationSettings;
            settings = observationSettings ?? throw new ArgumentNullException(nameof(Settings));
            evaluationResults = parameters.GetIncludedValues() ?? throw new ArgumentNullException(nameof(EvaluationResults));

            // Runs before any statistics, so a negative SDLimits throws ConfigurationException
            // without computing anything.
            ValidateParameters();

            // The sample standard deviation needs at least two values, so smaller sets skip the
            // statistics entirely.
            if (EvaluationResults.Length >= 2)
            {
                mean = GetTargetValue();
                sd = GetSpecifiedSd();

                // For example, mean 10, SD 2 and SDLimits 3 give the range [4, 16].
                DataRange = CalculateDataRange(Mean, SD, Settings.SDLimits);
            }
        }

        /// <summary>
        /// Returns positions in EvaluationResults, not the values themselves; with the range [4,
        /// 16], the values {5, 17, 3} yield indexes 1 and 2.
        /// </summary>
        public virtual int[] GetReportIndexes()
        {
            if (EvaluationResults.Length < 2)
                return Array.Empty<int>();

            var predicate = new Func<double, bool>(IsResultOutOfSDRange);

            return EnumerableExtensions.IndexesWhere(EvaluationResults, predicate).ToArray();
        }

        private bool IsResultOutOfSDRange(double result)
        {
            // Bounds are exclusive, so a value exactly on Min or Max is not reported; NaN fails
            // both comparisons and is never reported.
            return result > DataRange.Max
                || result < DataRange.Min;
        }

        protected AxisRange CalculateDataRange(double centreLine, double stdDev, double stdDevFactor)
        {
            // A factor within 1e-6 of zero gives an infinite range, so no value is ever flagged.
            return !(Math.Abs(stdDevFactor) < zero)
                ? new AxisRange(centreLine - stdDev * stdDevFactor, centreLine + stdDev * stdDevFactor)
                : new AxisRange(double.NegativeInfinity, double.PositiveInfinity);
        }

        protected virtual double GetTargetValue()
        {
            return EvaluationResults.Average();
        }

        protected virtual double GetSpecifiedSd()
        {
            return StatisticHelpers.SampleStandardDeviation(EvaluationResults);
        }

        protected ObservationSettings Settings => settings;
        protected double[] EvaluationResults => evaluationResults;
        protected double Mean => mean;
        protected double SD => sd;
        protected AxisRange DataRange
        {
            get => dataRange;
            set => dataRange = value;
        }

        private void ValidateParameters()
        {
            if (TryValidate(out var invalidMessage))
                return;

            throw new ConfigurationException(invalidMessage);
        }

        protected virtual bool TryValidate(out string invalidMessage)
        {
            invalidMessage = null;

            // Accepts values down to -1e-6, so a tiny negative from rounding still passes.
            if (Settings.SDLimits > -zero)
                return true;

            invalidMessage = "SD Limits cannot be less than zero.";

            return false;
        }

        protected class AxisRange
        {
            private readonly double min;
            private readonly double max;

            public AxisRange(double min, double max)
            {
                this.min = min;
                this.max = max;
            }

            /// <summary>
            /// Widens each side by the range's width times padding; for example, [0, 10] padded by
            /// 0.1 becomes [-1, 11], a lone value 5 becomes [4.5, 5.5], and a lone 0 becomes [-1,
            /// 1].
            /// </summary>
            public static AxisRange Pad(AxisRange range, double padding)
            {
                var halfDelta = range.GetAbsDelta() * padding;
                // A range of one value would leave the axis no height; that value's share pads it
                // then, else 1.
                if (halfDelta == 0)
                {
                    halfDelta = Math.Abs(range.Min) * padding;
                }
                if (halfDelta == 0)
                {
                    halfDelta = 1;
                }

                return new AxisRange(range.Min - halfDelta, range.Max + halfDelta);
            }

            /// <summary>
            /// True only when both bounds are infinite, as with a zero SDLimits or an empty
            /// enumerable.
            /// </summary>
            public bool IsInfiniteOrNaN => double.IsInfinity(Min) && double.IsInfinity(Max);

            public double Min => min;
            public double Max => max;

            private double GetAbsDelta() => Math.Abs(Max - Min);

            /// <summary>
            /// Takes a single pass over the input; an empty input yields Min +∞ and Max −∞, and a
            /// NaN never replaces either bound.
            /// </summary>
            public static AxisRange GetFromEnumerable(IEnumerable<double> enumerable)
            {
                double currentMin = double.PositiveInfinity;
                double currentMax = double.NegativeInfinity;

                // Do not use enumerable.Min() and enumerable.Max()

                foreach (double value in enumerable)
                {
                    if (currentMin > value)
                        currentMin = value;

                    if (currentMax < value)
                        currentMax = value;
                }

                return new AxisRange(currentMin, currentMax);
            }
        }
    }
}
