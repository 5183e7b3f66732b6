/*
 * Chooses a row background color for a sample by running one of three fixed evaluations: none,
 * accuracy only, or precision and accuracy. Each factory captures its settings in a lambda.
 * GetRowBackground later runs that lambda with a caller-supplied function that fetches the
 * sample's values for a matrix id, and it maps the resulting status to a color string.
 */
using NormeRex.PlugIns;
using System;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Separates the evaluation of a sample table's row background colors from the content building.
    /// </summary>
    public class RowBackgroundStrategy
    {
        /// <param name="sample">The <see cref="ISampleReference"/> the resolutions will be based on.</param>
        /// <param name="matrixId">The matrix to retrieve the <see cref="ISampleValues"/> from.</param>
        public delegate ISampleValues SampleEvaluationFunc(ISampleReference sample, string matrixId);

        /// <summary>
        /// This is the evaluation each instance holds. It gets the caller's fetch function only
        /// when GetRowBackground runs.
        /// </summary>
        private delegate RowStatus RowEvaluator(ISampleReference sample, SampleEvaluationFunc evaluationFunc);

        private readonly RowEvaluator func;

        private RowBackgroundStrategy(RowEvaluator func)
        {
            this.func = func;
        }

        private RowEvaluator Func
        {
            get
            {
                return this.func;
            }
        }

        public static RowBackgroundStrategy None
        {
            get
            {
                // Every access returns a new instance, and its evaluator ignores both arguments.
                return new RowBackgroundStrategy((s, f) => RowStatus.None2);
            }
        }

        public static RowBackgroundStrategy Accuracy(RangeLimitSettings accuracy)
        {
            return new RowBackgroundStrategy(
                (sample, evaluationFunc) =>
                {
                    // The settings are read only when the evaluator runs, so a null accuracy
                    // setting fails inside GetRowBackground rather than here.
                    if (!GetsAccuracyResolution(evaluationFunc(sample, accuracy.MatrixId), accuracy.Limit))
                    {
                        return RowStatus.Fail;
                    }
                    else
                    {
                        return RowStatus.Pass;
                    }
                });
        }

        public static RowBackgroundStrategy PrecisionAndAccuracy(RangeLimitSettings precision, RangeLimitSettings accuracy)
        {
            return new RowBackgroundStrategy(
                (sample, evaluationFunc) =>
                {
                    // Both matrices are fetched before either check, so the fetch function is
                    // called twice even when precision alone would fail the row.
                    ISampleValues precisionValues = evaluationFunc(sample, precision.MatrixId);
                    ISampleValues accuracyValues = evaluationFunc(sample, accuracy.MatrixId);

                    if (GetsPrecisionResolution(precisionValues, precision.Limit) && GetsAccuracyResolution(accuracyValues, accuracy.Limit))
                    {
                        return RowStatus.Pass;
                    }
                    else
                    {
                        return RowStatus.Fail;
                    }
                });
        }

        private static bool GetsPrecisionResolution(ISampleValues values, double decimalLimit)
        {
            // With fewer than two significant values there is no spread to judge, so the row
            // counts as meeting precision.
            if (SampleValuesExtensions.GetSignificantValues(values).Length < 2)
            {
                return true;
            }

            // The comparison is strict: with a limit of 15, a CV of 14.9 passes and a CV of 15
            // fails.
            return SampleValuesExtensions.GetPercentageCV(values) < decimalLimit;
        }

        private static bool GetsAccuracyResolution(ISampleValues values, double decimalLimit)
        {
            double accuracy = SampleValuesExtensions.GetAccuracy(values);

            // Accuracy must lie strictly inside 100 plus or minus the limit. With a limit of 20,
            // values of 80 and 120 fail, while 80.1 and 119.9 pass.
            return accuracy < (100.0 + decimalLimit) && accuracy > (100.0 - decimalLimit);
        }

        /// <remarks>
        /// The types of backgrounds that determine what colors are available for a row.
        /// </remarks>
        private enum RowStatus
        {
            None2 = 0,
            Pass = 1,
            Fail = 2
        }

        public string GetRowBackground(ISampleReference sample, SampleEvaluationFunc evaluationFunc)
        {
            RowStatus type = Func(sample, evaluationFunc);

            switch (type)
            {
                case RowStatus.Fail:
                    return "#F2DCDB";
                case RowStatus.Pass:
                    return "#EBF1DE";
                case RowStatus.None2:
                    return ExcelColors.None;
                // Any undefined status value gets the same result as None2.
                default:
                    return ExcelColors.None;
            }
        }
    }
}
