using System;
using System.Globalization;

namespace NormeRex.CurveFits.Utility {
    public static class NumberFormatting {
        /// <summary>
        /// This method rounds to Number places in any situation
        /// </summary>
        /// <param name="value">any floating point value</param>
        /// <param name="numPlaces">Number of decimal places</param>
        /// <returns>String version of rounded value</returns>
        public static string DecimalPlaces(this double value, int numPlaces) {
            // Zero places rounds half away from zero by hand, e.g. 2.5 gives 3 and -2.5 gives -3.
            if (numPlaces == 0) {
                if (value > 0) {
                    value += 0.5;
                    return Math.Floor(value).ToString();
                }
                else {
                    value -= 0.5;
                    return Math.Ceiling(value).ToString();
                }
            }
            double factor = Math.Pow(10.0, Convert.ToDouble(numPlaces));
            double rounded;
            // Above zero this rounds up and otherwise down, always away from zero, e.g. 1.231 at
            // two places gives 1.24, not 1.23.
            var scaled = value * factor;
            // A product only a rounding error off a whole number is that number, so 1.1 at two
            // places gives 1.10, not 1.11.
            if (Math.Round(scaled) / factor == value) {
                scaled = Math.Round(scaled);
            }
            if (value > 0) {
                rounded = Math.Ceiling(scaled);
            }
            else {
                rounded = Math.Floor(scaled);
            }
            var text = (rounded / factor).ToString();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var numberFormat = culture.NumberFormat;
            // The separator is looked up in the current culture because the ToString call above
            // also formats with it.
            var separatorIndex = text.IndexOf(numberFormat.NumberDecimalSeparator);
            var decimals = text.Length - (separatorIndex + 1);
            // With no separator the result was whole, so a separator and numPlaces zeros are
            // appended, e.g. 3 at two places gives "3.00".
            if (separatorIndex == -1) {
                if (numPlaces > 0) {
                    text += numberFormat.NumberDecimalSeparator;
                    text = onlyZeros(text, numPlaces);
                }
            }
            else if (decimals != numPlaces)
            {
                // Pads only when there are too few decimals; a negative count appends nothing.
                text = onlyZeros(text, numPlaces - decimals);
            }
            return text;
        }
        static string onlyZeros(string text, int count) {
            for (var i = 0; i < count; i++) {
                text += "0";
            }
            return text;
        }


        /// <summary>
        ///   Formats a <see cref="double"/> with the specified number of significant digits with proper round off using the <see cref="CultureInfo.CurrentCulture"/>'s
        ///   <see cref="NumberFormatInfo"/>.
        /// </summary>
        /// <param name="value">The <see cref="Double"/> to format.</param>
        /// <param name="sigFigures">The number of significant figures to preserve.</param>
        /// <returns></returns>
        public static string SignificantFiguresOrInteger(this double value, int sigFigures) {
            // Values with more integer digits than sigFigures are shown as whole numbers, e.g.
            // 123456 at three figures gives "123456" rather than a rounded form.
            if ( Math.Ceiling(Math.Log10(Math.Abs(value))) > sigFigures) {
                return DecimalPlaces(value, 0);
            }

            return SignificantFigures(value, sigFigures);
        }

        /// <summary>
        ///   Formats a <see cref="double"/> with the specified number of significant digits with proper round off using the <see cref="CultureInfo.CurrentCulture"/>'s
        ///   <see cref="NumberFormatInfo"/>.
        /// </summary>
        /// <param name="value">The <see cref="Double"/> to format.</param>
        /// <param name="sigFigures">The number of significant figures to preserve.</param>
        /// <returns></returns>
        public static string SignificantFigures(this double value, int sigFigures) {
            NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;

            if (value == 0)
                return (0.0d).ToString(numberFormatInfo);

            if (double.IsNaN(value))
                return numberFormatInfo.NaNSymbol;

            if (double.IsPositiveInfinity(value))
                return numberFormatInfo.PositiveInfinitySymbol;

            if (double.IsNegativeInfinity(value))
                return numberFormatInfo.NegativeInfinitySymbol;

            int decimalPlaces;

            // RoundOff throws ArgumentOutOfRangeException unless sigFigures is from 1 to 14.
            double roundedValue = RoundOff(value, sigFigures, out decimalPlaces);
            //Fixes a poorly handled edge case that probably could never happen in practice.
            if (roundedValue == 0)
                return (0.0d).ToString(numberFormatInfo);

            // Fixed-point formatting avoids scientific notation; trailing zeros and then a bare
            // separator are trimmed, e.g. "1.2300" becomes "1.23" and "5.000" becomes "5".
            if (decimalPlaces > 0 && decimalPlaces < 100) {
                //This may look odd but it is needed becuase the value is rounded using a different numbering system then .net
                //numbers are parsed using.  In order to NOT get scientific notation back this is needed.
                string formattedString = string.Format(numberFormatInfo, "{0:F" + decimalPlaces.ToString() + "}", roundedValue);
                if (formattedString.Contains(numberFormatInfo.NumberDecimalSeparator)) {
                    formattedString = formattedString.TrimEnd('0');
                    formattedString = formattedString.TrimEnd(numberFormatInfo.NumberDecimalSeparator.ToCharArray());
                }
                return formattedString;
            }

            // Zero or negative decimal places means the rounding happened left of the separator,
            // e.g. 12345 at two figures is 12000.
            return roundedValue.ToString(numberFormatInfo);
        }

        static double RoundOff(double number, int sigFigures, out int decimalPlaces) {
            decimalPlaces = 0;

            if (number == 0.0d)
                return number;

            if (double.IsNaN(number))
                return double.NaN;

            if (double.IsPositiveInfinity(number))
                return double.PositiveInfinity;

            if (double.IsNegativeInfinity(number))
                return double.NegativeInfinity;

            if (sigFigures < 1 || sigFigures > 14)
                throw new ArgumentOutOfRangeException("sigFigures", number, "The sigFigures argument must be between >= 1 and <= 15.");

            //there is a problem scaling using Math.Pow using the log of a number (ie 1000)
            decimalPlaces = sigFigures - 1 - (int)Math.Floor(Math.Log10(Math.Abs(number)));

            //This resolves the rounding off problem when it occurs on the leading digit ie 9.9999 to 10...
            if (decimalPlaces > 0 && decimalPlaces < 15) {
                // Here the digits sit right of the separator, e.g. 0.012345 at three figures gives
                // 3 - 1 - (-2) = 4 places and 0.0123.
                return Math.Round(number, decimalPlaces, MidpointRounding.AwayFromZero);
            }
            // Otherwise the value is scaled into [0.1, 1) by the next power of ten, rounded there
            // and scaled back, e.g. 12345 at two figures: 0.12345 to 0.12, times 100000 is 12000.
            double scale = Math.Pow(10.0, Math.Ceiling(Math.Log10(Math.Abs(number))));

            return Math.Round(number / scale, sigFigures, MidpointRounding.AwayFromZero) * scale;
        }

    }
}
