/*
 * Turns a parameter table's details into the per-row strings of its right column. When the details
 * carry a sequence, the base value is rendered in invariant culture and handed to
 * RightColumnDataManager together with a step function that applies factor, divisor and increment
 * in decimal. The sample-id flag chooses between the string generator (name prefix plus integer)
 * and the numeric one. Without a sequence, the stored data text is split into tokens and fitted
 * into numRows slots. GetSeriesOptions maps the table type to the operations offered when a series
 * is resolved from data.
 */
using System;
using System.Globalization;
using System.Linq;
using NormeRex.Data.Helpers;
using NormeRex.Data.Series;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Assays
{
    public static class ParamTableDetailsExtensions
    {
        public static RightColumnType GetRightColumnType(this ParamTableDetails details)
        {
            // Sample-id tables produce text labels; every other table produces numbers.
            return details.IsSampleIds ? RightColumnType.String : RightColumnType.Numeric;
        }

        public static NumberFormatting GetNumberFormatting(this ParamTableDetails details)
        {
            // General sends FormatNumber to its default branch, where the precision argument has
            // no effect.
            return NumberFormatting.General;
        }

        public static string[] BuildSequence(this ParamTableDetails details, int numRows)
        {
            string[] result;
            if (details.Sequence != null)
            {
                // Invariant rendering matches the numeric generator below, which is called with
                // useCurrentCulture false; if parsing fails there, the series starts at 0.
                var @base = details.Sequence.DataBase.ToString(CultureInfo.InvariantCulture);

                var rightColumnType = GetRightColumnType(details);
                if (rightColumnType == RightColumnType.String)
                {
                    // Each row is NameBase followed by an integer counter. The counter restarts at
                    // the base every SeriesRepeatDefault rows when repeat is enabled; passing 0
                    // turns restarts off. Because the column type is String here, the Select keeps
                    // Item2, the prefixed label.
                    result = RightColumnDataManager.GetRightColumnValuesForStringSequence(
                            details.Sequence.NameBase, @base,
                            x => ApplyComplexOperation(
                                    x,
                                    details.Sequence),
                            details.GetEnableRepeat()
                                    ? details.SeriesRepeatDefault
                                    : 0,
                            numRows,
                            details.GetNumberFormatting(),
                            details.GetNumberFormattingPrecision(),
                            false)
                            .Select(t => rightColumnType == RightColumnType.Numeric
                                    ? NumericInputHelper.FormatNumberInvariantFull(t.Item1)
                                    : t.Item2).ToArray();
                }
                else
                {
                    // The Select keeps Item1 re-rendered in full invariant form, so the formatting
                    // arguments only shape the discarded Item2. Example: base 1, factor 2, divisor
                    // 1, increment 0 and numRows 4 give "1", "2", "4", "8".
                    result = RightColumnDataManager.GetRightColumnValuesForNumericSequence(
                            @base,
                            x => ApplyComplexOperation(
                                    x,
                                    details.Sequence),
                            details.GetEnableRepeat()
                                    ? details.SeriesRepeatDefault
                                    : 0,
                            numRows,
                            details.GetNumberFormatting(),
                            details.GetNumberFormattingPrecision(),
                            false)
                            .Select(t => rightColumnType == RightColumnType.Numeric
                                    ? NumericInputHelper.FormatNumberInvariantFull(t.Item1)
                                    : t.Item2).ToArray();
                }
            }
            else
            {
                result = SplitEnumeratedStringData(details.Data, numRows);
            }

            return result;
        }

        private static string[] SplitEnumeratedStringData(string data, int numRows)
        {
            // Commas, spaces, CR, LF and the literal escaped line-feed entity text all separate
            // tokens, and empty tokens are dropped. For example, "1, 2,,3" yields 1, 2, 3. Null
            // data yields no tokens.
            var baseArray = (data ?? "").Split(new[]
                                {
                                        ",",
                                        "&#xA;",
                                        " ",
                                        "\n",
                                        "\r"
                                }, StringSplitOptions.RemoveEmptyEntries);
            // The result always has exactly numRows entries: extra tokens are dropped and missing
            // rows stay null. For example, "a b c" with numRows 5 gives a, b, c, null, null.
            var len = Math.Min(baseArray.Length, numRows);
            var result = new string[numRows];
            Array.Copy(baseArray, 0, result, 0, len);

            return result;
        }

        /// <summary>
        /// Computes x * Factor / Divisor + Increment in decimal. A divisor with magnitude below
        /// 1e-8 counts as 1. Example: x 3, factor 2, divisor 4, increment 1 gives 2.5. An x that is
        /// NaN, infinite or beyond decimal range makes the decimal constructor throw
        /// OverflowException.
        /// </summary>
        private static double ApplyComplexOperation(double x, ParamTableSequence sequence)
        {
            var factor = new decimal(sequence.Factor);
            var increment = new decimal(sequence.Increment);
            var divisor = new decimal(Math.Abs(sequence.Divisor) < 1e-8
                                              ? 1.0
                                              : sequence.Divisor);

            return decimal.ToDouble(new decimal(x) * factor / divisor + increment);
        }

        /// <summary>
        /// Maps table type to the operations a user may pick; standard concentrations and dilution
        /// factors only scale, doses and relative dose dilutions allow all four.
        /// </summary>
        public static SeriesOptions GetSeriesOptions(this ParamTableDetails details)
        {
            switch (details.Type)
            {
                case assaySectionParamTableDataType.StandardConcs:
                case assaySectionParamTableDataType.DilutionFactors:
                    return SeriesOptions.MulDiv;

                case assaySectionParamTableDataType.Dose:
                case assaySectionParamTableDataType.RelativeDoseDilution:
                    return SeriesOptions.PlusMinusMulDiv;

                default:
                    // Any other table type is limited to adding or subtracting a step.
                    return SeriesOptions.PlusMinus;
            }
        }
    }
}
