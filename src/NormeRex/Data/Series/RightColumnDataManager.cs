/*
 * Detects and generates additive and multiplicative series for the right column.
 * TryResolveNumericSequence parses the strings, tries each allowed operation in turn and infers
 * the base, the step factor and the repeat period. TryApplyOperation checks each candidate by
 * replaying the series against the data, using per-value tolerances from NumericInputHelper. The
 * GetRightColumnValues methods work in the other direction: from a base string and a step function
 * they build numRows value/text pairs, restarting at the base every repeat rows. PerformOperation
 * applies one step in decimal after a clamped conversion.
 */
using System;
using System.Linq;

namespace NormeRex.Data.Series
{
    public static class RightColumnDataManager
    {
        /// <summary>
        /// Sets the lower bound for turning a multiplicative factor into division. Factors with
        /// magnitude strictly between 0.1 and 1 become division by their reciprocal; factors at or
        /// below 0.1 stay multiplication.
        /// </summary>
        private const double Epsilon = 0.1;

        public static bool TryResolveNumericSequence(string[] data, SeriesOptions seriesOptions, bool useCurrentCulture,
                                                     out double baseValue, out double factor,
                                                     out SeriesOperationType operation, out int repeatCount)
        {
            // All outputs start at neutral defaults, and any entry that fails to parse returns
            // false with those defaults.
            if (data == null)
                throw new ArgumentNullException("data");

            baseValue = 0.0;
            factor = 0.0;
            operation = SeriesOperationType.Plus;
            repeatCount = 0;

            var numericData = new double[data.Length];
            for (var i = 0; i < data.Length; ++i)
            {
                double value;
                if (!NumericInputHelper.TryParseAsDouble(data[i], useCurrentCulture, out value))
                    return false;

                numericData[i] = value;
            }


            // Operations are tried in the listed order and the first one that fits wins, so
            // additive fits take precedence over multiplicative ones when both are offered.
            var operations = seriesOptions.GetAvailableOperations();
            foreach (var availableOperation in operations)
            {
                if (TryApplyOperation(numericData, availableOperation,
                                      out baseValue, out factor, out repeatCount))
                {
                    operation = availableOperation;

                    // A falling additive series is reported as subtraction when allowed. For
                    // example, 10, 7, 4 fits Plus with factor -3 and is returned as Minus 3.
                    if (operation == SeriesOperationType.Plus
                        && operations.Contains(SeriesOperationType.Minus)
                        && factor < 0.0)
                    {
                        operation = SeriesOperationType.Minus;
                        factor = -factor;
                    }

                    // Example: 8, 4, 2 fits Mul with factor 0.5, which is returned as Div with
                    // factor 2.
                    if (operation == SeriesOperationType.Mul 
                        && operations.Contains(SeriesOperationType.Div)                       
                        && Math.Abs(factor) < 1.0 
                        && Math.Abs(factor) > Epsilon)
                    {
                        operation = SeriesOperationType.Div;
                        factor    = 1.0/ factor;
                    }


                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Empty data fails. A single value succeeds with factor 0 and that value as base.
        /// Otherwise the averaged step is replayed from the first element and compared with every
        /// element in turn. Worked example with Plus on 1, 2, 3, 1, 2, 3: the factor comes out as
        /// 1, the fourth element mismatches the replayed 4 but equals the base, so repeatCount
        /// becomes 3 and the remaining elements match.
        /// </summary>
        private static bool TryApplyOperation(double[] numericData, SeriesOperationType operation,
                                              out double baseValue, out double factor,
                                              out int repeatCount)
        {
            if (numericData == null)
                throw new ArgumentNullException("numericData");

            baseValue = 0.0;
            factor = 0.0;
            repeatCount = 0;

            if (numericData.Length < 1)
                return false; // ! No data defined

            baseValue = numericData[0];

            if (numericData.Length == 1)
                return true;

            factor = GetFactor(numericData, operation);

            // A non-finite average step cannot be replayed, so this operation is rejected.
            if (double.IsInfinity(factor)
                || double.IsNaN(factor))
                return false;



            var current = baseValue;

            for (var i = 1; i < numericData.Length; i++)
            {
                // Once a period is known, every position that is a multiple of it restarts at the
                // base instead of stepping.
                if (repeatCount > 0
                    && i % repeatCount == 0)
                {
                    current = baseValue;
                }
                else
                {
                    current = PerformOperation(operation, current, factor);
                }

                // The tolerance is the smaller half-unit of the two neighbouring values. For
                // example, 1.25 and 2.5 give min(0.005, 0.05) = 0.005. Integers give 0.5.
                var epsilon = Math.Min(NumericInputHelper.GetEpsilonByDecimalPlaces(numericData[i]),
                                       NumericInputHelper.GetEpsilonByDecimalPlaces(numericData[i - 1]));

                if (Math.Abs(current - numericData[i]) > epsilon)
                {
                    // Only the first mismatch can set the period, and only when the value has
                    // returned to the base. Any later mismatch fails the fit.
                    if (repeatCount == 0
                        && Math.Abs(baseValue - numericData[i]) < epsilon)
                    {
                        repeatCount = i;
                        current = baseValue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the step between each adjacent pair, then smooths it. A step that differs from
        /// both neighbours by more than they differ from each other is replaced by their mean. For
        /// 1, 2, 3, 1, 2, 3 the steps 1, 1, -2, 1, 1 become all 1, so the average is 1. With fewer
        /// than three steps nothing is smoothed, and a repeat jump skews the average.
        /// </summary>
        private static double GetFactor(double[] values, SeriesOperationType operation)
        {
            var factors = Enumerable.Range(1, values.Length - 1)
                                    .Select(i => GetFactor(values[i - 1], values[i], operation))
                                    .ToList();

            for (var i = 1; i < factors.Count - 1; ++i)
            {
                if (Math.Abs(factors[i - 1] - factors[i + 1])
                    < Math.Min(Math.Abs(factors[i - 1] - factors[i]), Math.Abs(factors[i] - factors[i + 1])))
                {
                    factors[i] = (factors[i - 1] + factors[i + 1]) * 0.5;
                }
            }

            return factors.Average();
        }


        /// <summary>
        /// Works in decimal to limit binary rounding. Mul with a zero first value and Div with a
        /// zero second value return 0 instead of dividing.
        /// </summary>
        private static double GetFactor(double baseValue, double secondValue, SeriesOperationType operation)
        {
            var baseValueDecimal = new decimal(baseValue);
            var secondValueDecimal = new decimal(secondValue);

            decimal result;
            switch (operation)
            {
                case SeriesOperationType.Plus:
                    result = (secondValueDecimal - baseValueDecimal);
                    break;

                case SeriesOperationType.Minus:
                    result = (baseValueDecimal - secondValueDecimal);
                    break;

                case SeriesOperationType.Mul:
                    if (Math.Abs(baseValueDecimal) <= decimal.Zero)
                        return 0;
                    result = (secondValueDecimal/baseValueDecimal);
                    break;

                case SeriesOperationType.Div:
                    if (Math.Abs(secondValueDecimal) <= decimal.Zero)
                        return 0;
                    result = (baseValueDecimal/secondValueDecimal);
                    break;

                default:
                    return baseValue;
            }

            return decimal.ToDouble(result);
        }

        /// <summary>
        /// An integer counterpart: zero divisors give int.MaxValue, and division truncates. For
        /// example, Div on 7 and 2 gives 3.
        /// </summary>
        private static int GetFactor(int baseValue, int secondValue, SeriesOperationType operation)
        {
            switch (operation)
            {
                case SeriesOperationType.Plus:
                    return (secondValue - baseValue);

                case SeriesOperationType.Minus:
                    return (baseValue - secondValue);

                case SeriesOperationType.Mul:
                    return baseValue == 0 ? int.MaxValue : (secondValue/baseValue);

                case SeriesOperationType.Div:
                    return secondValue == 0 ? int.MaxValue : (baseValue/secondValue);

                default:
                    return baseValue;
            }
        }

        public static double PerformOperation(this SeriesOperationType operationType, double baseValue, double factor)
        {
            // Double can't be represented as a fixed type - it's base-2
            // values must first be converted to decimal.
            var baseValueDecimal = SafeConvertToDecimal(baseValue);
            var factorDecimal = SafeConvertToDecimal(factor);

            // The result is preset to the converted base. If decimal arithmetic throws, for
            // example on overflow from a huge product, the catch leaves this value and the base is
            // returned unchanged.
            var result = baseValueDecimal;
            try
            {
                switch (operationType)
                {
                    case SeriesOperationType.Plus:
                        result = (baseValueDecimal + factorDecimal);
                        break;

                    case SeriesOperationType.Minus:
                        result = (baseValueDecimal - factorDecimal);
                        break;

                    case SeriesOperationType.Mul:
                        result = (baseValueDecimal*factorDecimal);
                        break;

                    case SeriesOperationType.Div:
                        // Division by a zero factor yields 0 rather than throwing.
                        result = (factorDecimal == 0.0M ? 0.0M : (baseValueDecimal/factorDecimal));
                        break;

                    default:
                        // An unknown operation returns the original double without the decimal
                        // round trip.
                        return baseValue;
                }
            }
            catch (Exception)
            {
            }

            return decimal.ToDouble(result);
        }

        private static decimal SafeConvertToDecimal(double value)
        {
            // Magnitudes of 2^96 or more are clamped with their sign kept. NaN fails this
            // comparison and reaches Convert.ToDecimal, which throws OverflowException.
            if (Math.Abs(value) >= Math.Pow(2, 96)) // Beyond the 96-bit decimal range
            {
                // Clamp to decimal.MaxValue/MinValue
                if (value > 0.0)
                {
                    return new decimal(-1, -1, -1, false, 0);
                }
                else
                {
                    return new decimal(-1, -1, -1, true, 0);
                }
            }

            return Convert.ToDecimal(value);
        }

        public static string[] GetRightColumnFormattedValues(RightColumnType rightColumnType, string dataBase,
                                                             Func<double, double> operation, int repeat, int numRows,
                                                             NumberFormatting formatting, int formattingPrecision,
                                                             bool useCurrentCulture)
        {
            // Keeps only the display text of each pair.
            var actualValues = GetRightColumnValues(rightColumnType, dataBase,
                                                    operation, repeat, numRows,
                                                    formatting, formattingPrecision, useCurrentCulture);

            return actualValues.Select(t => t.Item2).ToArray();
        }

        public static Tuple<double, string>[] GetRightColumnValues(RightColumnType rightColumnType, string dataBase,
                                                                   Func<double, double> operation, int repeat,
                                                                   int numRows, NumberFormatting formatting,
                                                                   int formattingPrecision, bool useCurrentCulture)
        {
            Tuple<double, string>[] actualValues = null;
            // Only the numeric generator is reached here; for a String column the result stays
            // null.
            if (rightColumnType == RightColumnType.Numeric)
            {
                actualValues = GetRightColumnValuesForNumericSequence(
                        dataBase, operation,
                        repeat, numRows,
                        formatting, formattingPrecision, useCurrentCulture);
            }

            return actualValues;
        }

        public static Tuple<double, string>[] GetRightColumnValuesForStringSequence(
                string namebase, string dataBase,
                Func<double, double> operation,
                int repeat, int numRows, NumberFormatting formatting,
                int formattingPrecision, bool useCurrentCulture)
        {
            // int.Parse uses the current culture and throws FormatException on non-integer text,
            // so string series count in whole numbers only.
            var intMin = int.Parse(dataBase);
            var useRepeat = repeat > 0;

            var actual = intMin;
            var result = new Tuple<double, string>[numRows];
            for (var i = 0; i < numRows; i++)
            {
                // With repeat 3, base 1 and step +1 the counter runs 1, 2, 3, 1, 2, 3.
                if (useRepeat && (i % repeat == 0)) actual = intMin;

                if (double.IsInfinity(actual) || double.IsNaN(actual)) actual = 0;

                // Example: namebase "S" with base 1 and step +1 gives "S1", "S2", "S3".
                var valueStr = namebase + NumericInputHelper.FormatNumber(actual, useCurrentCulture);

                result[i] = new Tuple<double, string>(actual, valueStr);

                // The cast truncates toward zero, so a step result of 2.5 becomes 2 for the next
                // row.
                actual = (int) operation(actual);
            }

            return result;
        }


        public static Tuple<double, string>[] GetRightColumnValuesForNumericSequence(
                string dataBase,
                Func<double, double> operation,
                int repeat, int numRows, NumberFormatting formatting,
                int formattingPrecision, bool useCurrentCulture)
        {
            double min;

            // A base that cannot be parsed starts the series at 0.
            if (!NumericInputHelper.TryParseAsDouble(dataBase, useCurrentCulture, out min))
                min = 0;

            var useRepeat = repeat > 0;

            var actual = min;
            var result = new Tuple<double, string>[numRows];
            for (var i = 0; i < numRows; i++)
            {
                // The first row is always the base itself; each later row is the step function
                // applied to the row before, except where a repeat boundary resets it.
                if (useRepeat && (i%repeat == 0)) actual = min;

                // A step that overflowed to infinity or produced NaN restarts the series at 0, and
                // the following rows step on from 0.
                if (double.IsInfinity(actual) || double.IsNaN(actual)) actual = 0;

                var valueStr = NumericInputHelper.FormatNumber(actual, formatting, formattingPrecision, useCurrentCulture);

                result[i] = new Tuple<double, string>(actual, valueStr);

                actual = operation(actual);
            }

            return result;
        }
    }
}
