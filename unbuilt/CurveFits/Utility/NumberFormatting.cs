using System;
using System.Globalization;

namespace CurveFits.Utility
{
    /// <summary>
    /// Functions for formatting numbers (i.e. to a number of decimal places) or strings
    /// (trimming digits or zeros).
    /// </summary>
    public static class NumberFormatting
    {
        /// <summary>
        /// Format this double precision number to the provided number of decimal places.  Always
        /// format number with same culture settings, windows auto-compensates for some odd culture
        /// settings that require manual intervention (such as some Euopean countries).
        /// </summary>
        /// <param name="value">
        /// Double precision floating point number to format.
        /// </param>
        /// <param name="numPlaces">
        /// The number of decimal places.  Must be an integer.  If zero, rounded to the nearest integer.
        /// </param>
        /// <returns>
        /// A formatted string with rounded off number having exact decimal places as specified
        /// with the CurrentCulture.
        /// </returns>
        public static String DecimalPlaces(this double value, int numPlaces)
        {
            // A zero place count takes a separate path because the scaling below would round away
            // from zero at every step, whereas here halves go away from zero and everything else
            // goes to the nearest integer. Example: 2.4 gives "2" and -2.5 gives "-3".
            if (numPlaces == 0)
            {
                //Round half away from zero to an integer
                if (value > 0)
                    return Math.Floor(value + 0.5).ToString();
                else
                    return Math.Ceiling(value - 0.5).ToString();
            }

            //Get multi-lier
            double dbFactor = Math.Pow(10, Convert.ToDouble(numPlaces));
            //Multiply with the factor
            double dbTemp = value * dbFactor;
            // A product only a rounding error off a whole number is that number, so 1.1 with 2
            // places gives 1.10, not 1.11.
            if (Math.Round(dbTemp) / dbFactor == value)
                dbTemp = Math.Round(dbTemp);
            //Round away from zero at the last decimal place
            if (value > 0)
                dbTemp = Math.Ceiling(dbTemp);
            else
                dbTemp = Math.Floor(dbTemp);

            //Build return string
            string result = (dbTemp / dbFactor).ToString();

            // The decimal separator is looked up from the current culture because ToString() above
            // formats with it. Searching for a hard-coded '.' would miss the separator in cultures
            // that use ','.
            NumberFormatInfo cultureNumberFormat = CultureInfo.CurrentCulture.NumberFormat;
            int pos = result.IndexOf(cultureNumberFormat.NumberDecimalSeparator);
            // When there is no separator, pos is -1 and numDec comes out as the whole length. It
            // is used only in the branch where a separator was found.
            int numDec = result.Length - (pos + 1);
            // '0.00'
            if (pos == -1)
            {
                // A whole-number result gets a separator and numPlaces zeros appended, so 3 with 2
                // places becomes "3.00".
                if (numPlaces > 0)
                {
                    result += cultureNumberFormat.NumberDecimalSeparator;
                    result = AppendNZeroes(result, numPlaces);
                }
            }
            else if (numDec != numPlaces)
            {
                // This pads the fraction out to numPlaces digits, so "1.5" with 2 places becomes
                // "1.50". A longer fraction would give a negative count, and AppendNZeroes then
                // adds nothing.
                result = AppendNZeroes(result, (numPlaces - numDec));
            }

            return result;
        }


        private static string AppendNZeroes(string result, int numZeroes)
        {
            for (int index = 0; index < numZeroes; index++)
            {
                result += "0";
            }
            return result;
        }

        public static string SignificantFiguresOrInteger(this double value, int sigFigures)
        {
            // This counts the digits left of the point. For 12345 it gives 5, and for 0.5 it gives
            // 0. A value of zero gives negative infinity, which always takes the
            // significant-figure path.
            var magnitude = Math.Ceiling(Math.Log10(Math.Abs(value)));
            // When the integer part has more digits than sigFigures, the value is printed as a
            // rounded integer rather than shown in exponent form. Example: 123456 with 3 figures
            // gives "123456".
            if (magnitude  > sigFigures)
                return DecimalPlaces(value, 0);
            else
                return SignificantFigures(value, sigFigures);
        }

        public static string SignificantFigures(this double value, int sigFigures)
        {
            NumberFormatInfo cultureNumberFormat = CultureInfo.CurrentCulture.NumberFormat;

            // Zero, NaN and the infinities are answered before rounding, because Log10 in the
            // rounding step is undefined for them.
            if (value == 0)
                return Convert.ToDouble(0).ToString(cultureNumberFormat);
            if (double.IsNaN(value))
                return cultureNumberFormat.NaNSymbol;
            if (double.IsPositiveInfinity(value))
                return cultureNumberFormat.PositiveInfinitySymbol;
            if (double.IsNegativeInfinity(value))
                return cultureNumberFormat.NegativeInfinitySymbol;
            
            int roundingPosition;
            double roundedValue = RoundSignificantDigits(value, sigFigures, out roundingPosition);

            if (roundedValue == 0)
                return Convert.ToDouble(0).ToString(cultureNumberFormat);
            // A positive rounding position means digits after the point. The fixed format "F"
            // prints exactly that many, and trailing zeros and a bare separator are then trimmed.
            // Example: 1.50 becomes "1.5", and 2.00 becomes "2".
            if (roundingPosition > 0 && roundingPosition < 100)
            {
                string strRet = string.Format(cultureNumberFormat, "{0:F" + roundingPosition + "}", roundedValue);
                if (strRet.Contains(cultureNumberFormat.NumberDecimalSeparator))
                {
                    strRet = strRet.TrimEnd('0');
                    strRet = strRet.TrimEnd(cultureNumberFormat.NumberDecimalSeparator.ToCharArray());
                }
                return strRet;
            }
            
            // A position of zero or less means the rounding happened at or left of the units
            // digit, so default formatting is enough.
            return roundedValue.ToString(cultureNumberFormat);
        }


        /// <summary>
        /// Rounds a double to a specific number of significant digits.
        /// </summary>
        /// <param name="value">The value to round.</param>
        /// <param name="sigFigures">The signifcant digits to round to.</param>
        /// <param name="roundingPosition">The 0-based position the double was rounded at.</param>
        /// <returns>The rounded double.</returns>
        private static double RoundSignificantDigits(double value, int sigFigures, out int roundingPosition)
        {
            roundingPosition = 0;

            if (value == 0)
                return value;
            if (double.IsNaN(value))
                return double.NaN;
            if (double.IsPositiveInfinity(value))
                return double.PositiveInfinity;
            if (double.IsNegativeInfinity(value))
                return double.NegativeInfinity;

            // Only 1 to 14 significant figures are accepted.
            if (sigFigures < 1 || sigFigures > 14)
            {
                throw new ArgumentOutOfRangeException("sigFigures", value,
                                                      @"The sigFigures argument must be between >= 1 and <= 15.");
            }

            // Determine if scale is less than zero
            roundingPosition = sigFigures - 1 - (int)Math.Floor(Math.Log10(Math.Abs(value)));
            // Math.Round accepts at most 15 decimal places, so only positions from 1 to 14 go
            // through it directly.
            if (roundingPosition > 0 && roundingPosition < 15)
            {
                // Round the provided value using Math.Round(Double,Int32) since its faster.
                return Math.Round(value, roundingPosition, MidpointRounding.AwayFromZero);
            }

            // Since we can only round using Math.Round(x) to 15 places max, we round to our number of significant
            //   digits, shift the decimal by rounding position, round that away, then shift back. Shifting
            //   is more effecient than doing a string format or setting place counters to zero.
            double scale = Math.Pow(10, Math.Ceiling(Math.Log10(Math.Abs(value))));
            return Math.Round(value / scale, sigFigures, MidpointRounding.AwayFromZero) * scale;
        }
    }



}
