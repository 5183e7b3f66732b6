/*
 * Parses, checks and formats the numbers shown in series columns, with a choice between the
 * current and the invariant culture at each call. GetEpsilonByDecimalPlaces gives half a unit in a
 * value's last decimal place. RightColumnDataManager uses it as the tolerance when checking
 * whether data follows a series. FormatAsInvariantString normalizes cell values to invariant text,
 * and FormatAsUserString renders them in the current culture. Both report through an out flag
 * whether the value suited the column type.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NormeRex.Data.Series
{
    public static class NumericInputHelper
    {
        private const decimal Epsilon = 0;

        public static bool IsTextAllowed(string text, bool onlyDigits = false)
        {
            Regex regex;
            // IsMatch succeeds when any part of the text matches, so "a1" passes the digit check.
            // The same holds for the wider pattern below.
            if (onlyDigits)
            {
                regex = new Regex("\\d+");
            }
            else
            {
                var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // Allowed characters are newline, plus, minus, digits and the current culture's
                // decimal separator.
                regex = new Regex("([\\n\\+\\-0-9\\" + decimalSeparator + "])+");
            }

            return regex.IsMatch(text);
        }

        public static string FormatNumber(int currentValue, bool useCurrentCulture)
        {
            var culture =
                    useCurrentCulture
                            ? CultureInfo.CurrentCulture
                            : CultureInfo.InvariantCulture;

            return currentValue.ToString(culture);
        }

        public static string FormatNumber(double currentValue, NumberFormatting numberFormatting, int numberFormattingPrecision, bool useCurrentCulture)
        {
            var culture = useCurrentCulture
                          ? CultureInfo.CurrentCulture
                          : CultureInfo.InvariantCulture;
            // SigFigures uses "g" plus the precision, so 1234.5 with precision 3 gives "1.23E+03".
            // DecimalPlaces uses "f", so precision 2 gives "1234.50".
            switch (numberFormatting)
            {
                case NumberFormatting.SigFigures:
                    return currentValue.ToString("g" + numberFormattingPrecision, culture);

                case NumberFormatting.DecimalPlaces:
                    return currentValue.ToString("f" + numberFormattingPrecision, culture);

                default:
                    return currentValue.ToString(culture);
            }
        }

        public static string FormatNumberInvariantFull(double currentValue)
        {
            return currentValue.ToString(CultureInfo.InvariantCulture);
        }

        public static bool TryParseAsDouble(string data, bool useCurrentCulture, out double result)
        {
            var culture =
                    useCurrentCulture
                            ? CultureInfo.CurrentCulture
                            : CultureInfo.InvariantCulture;

            // NumberStyles.Float accepts surrounding whitespace, a leading sign, a decimal point
            // and an exponent, but not group separators. Under the invariant culture "1,000"
            // therefore fails. Null input returns false.
            return double.TryParse(data,
                                   NumberStyles.Float,
                                   culture,
                                   out result);
        }

        /// <summary>
        /// Returns half of one unit in the last decimal place. Examples: 2.25 has 2 places, giving
        /// 0.005; 3 has none, giving 0.5. NaN or infinite input returns NaN.
        /// </summary>
        public static double GetEpsilonByDecimalPlaces(double number)
        {
            if (double.IsInfinity(number)
                || double.IsNaN(number))
            {
                return Double.NaN;
            }

            // Convert.ToDecimal keeps at most 15 significant digits, so 0.1 becomes exactly 0.1m
            // and the loop stops after one shift. Magnitudes beyond decimal range throw
            // OverflowException.
            var numberDecimal = Convert.ToDecimal(Math.Abs(number));
            var decimalPlaces = 0;
            // Each pass shifts one digit left of the point until no fraction remains; the pass
            // count is the number of decimal places.
            while (numberDecimal - Decimal.Floor(numberDecimal) > 0.0M)
            {
                numberDecimal *= 10.0M;
                decimalPlaces++;
            }

            var result = Math.Pow(10, (-decimalPlaces)) * 0.5;

            return result;
        }

        public static string FormatAsInvariantString(object valueObj, RightColumnType rightColumnType, out bool isValid)
        {
            // Every invalid path below still returns text, the invariant rendering of 0.0, so
            // callers must check isValid rather than the string.
            isValid = false;

            string result;
            if (rightColumnType == RightColumnType.Numeric)
            {
                if (valueObj is double)
                {
                    isValid = true;
                    result = FormatNumberInvariantFull((double) valueObj);
                }
                else
                {
                    double parsedValue;
                    // Non-double values go through ToString and a current-culture parse, then are
                    // rewritten invariant. For example, "1,5" under a comma-decimal culture
                    // becomes "1.5".
                    if (TryParseAsDouble(valueObj.ToString(), true, out parsedValue))
                    {
                        isValid = true;
                        result = FormatNumberInvariantFull(parsedValue);
                    }
                    else
                    {
                        result = FormatNumberInvariantFull(0.0);
                    }
                }
            }
            else
            {
                // The "as string" cast yields null for non-strings, so a non-string value in a
                // String column is marked invalid.
                if (!string.IsNullOrEmpty(valueObj as string))
                {
                    isValid = true;
                    result = valueObj.ToString();
                }
                else
                {
                    result = FormatNumberInvariantFull(0.0);
                }
            }

            return result;
        }

        /// <summary>
        /// Numeric doubles are rendered in the current culture. Strings come back unchanged, and
        /// are valid if the column is String or the text parses as a number. Any other object is
        /// rendered by ToString and is valid only for a String column.
        /// </summary>
        public static string FormatAsUserString(object value, RightColumnType rightColumnType, out bool isValidNumeric)
        {
            if (rightColumnType == RightColumnType.Numeric
                && value is double)
            {
                isValidNumeric = true;
                return ((double) value).ToString(CultureInfo.CurrentCulture);
            }

            if (value is string)
            {
                var strValue = (string) value;
                double parsed;
                // The overload without a culture parses with the current culture and
                // NumberStyles.Float plus AllowThousands, so group separators are accepted here.
                isValidNumeric = (rightColumnType == RightColumnType.String)
                                 || double.TryParse(strValue, out parsed);
                return strValue;
            }

            isValidNumeric = rightColumnType == RightColumnType.String;
            return value.ToString();
        }
    }
}
