using System;
using System.Linq;

namespace QuavaRia
{
    /// <summary>
    /// Formatting helpers written as extension methods on double. Each result uses the current
    /// culture, so the same value can give different strings on different machines.
    /// </summary>
    public static class NumberFormattingHelpers
    {
        // Number formatting functions below

        private const int MinNumSigFigsDouble = 1;
        private const int MaxNumSigFigsDouble = 14;

        /// <summary>
        ///  Truncates/pads a double to a certain number of decimal places and then converts 
        ///    the double to a string representation.
        /// </summary>
        /// <param name="value"> The double to convert to a string.</param>
        /// <param name="numPlaces">The number of decimal places to pad/truncate the double to.</param>
        /// <returns>A string representation of the double, truncated/padded to the 
        ///   specified number of decimal places.</returns>
        public static string DecimalPlaces(this double value, int numPlaces)
        {
            // See https://msdn.microsoft.com/en-us/library/0c899ak8(v=vs.110).aspx
            //
            // The below code handles numbers smaller than 1 (decimal numbers) and greater than 1 (whole numbers) properly.
            // 
            // The below code handles input zero properly (zero remains zero).

            if (numPlaces == 0)
            {
                // rounding to digit
  
                if (value > 0)
                {
                    // Adding 0.5 and then flooring rounds halves away from zero for positive
                    // values, e.g. 2.5 becomes 3.0 and floors to 3.
                    value += 0.5;
                    return Math.Floor(value).ToString();
                }
                else
                {
                    // For zero or negative values it subtracts 0.5 and takes the ceiling, e.g.
                    // -2.5 becomes -3.0 and stays -3. Zero becomes -0.5 and its ceiling is zero.
                    value -= 0.5;
                    return Math.Ceiling(value).ToString();
                }
            }
            else // numPlaces != 0
            {
                // rounding to decimal

                double multiplier = Math.Pow(10, Convert.ToDouble(numPlaces));
                // The value is scaled so that the wanted decimals become whole digits, e.g. 1.234
                // with 2 places gives 123.4.
                double tempValue = value * multiplier;
                if (Math.Round(tempValue) / multiplier == value) tempValue = Math.Round(tempValue);

                double ceilingFloor;

                // Any fractional part is pushed away from zero rather than rounded, e.g. 123.4
                // becomes 124 and the result is 1.24. Zero takes the Floor branch.
                if (value > 0)
                {
                    ceilingFloor = Math.Ceiling(tempValue);
                }
                else
                {
                    ceilingFloor = Math.Floor(tempValue);
                }


                string resultNumber = (ceilingFloor / multiplier).ToString();
                var numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
                // The search uses the current culture's separator, so the position of the
                // separator found here depends on the machine's locale.
                int posOfDecimalPoint = resultNumber.IndexOf(numberDecimalSeparator.NumberDecimalSeparator);
                // When no separator is found, the position is -1 and this count equals the whole
                // string length. That count is only used in the branch where a separator was
                // found.
                int currNumberOfDecimalPlaces = resultNumber.Length - (posOfDecimalPoint + 1);

                // pad with zeros

                if (posOfDecimalPoint == -1) // no decimal point
                {
                    if (numPlaces > 0) // numPlaces should never be negative here but check anyway
                    {
                        // The current culture's decimal separator is appended here, and then numPlaces
                        // zeros follow, e.g. "3" with 2 places becomes "3.00".
                        resultNumber += numberDecimalSeparator.NumberDecimalSeparator;
                        resultNumber = ZeroPadDecimalPlaces(resultNumber, numPlaces);
                    }
                }
                else if (currNumberOfDecimalPlaces != numPlaces) // currently decimal point, need to pad extra zeros
                {
                    // Only trailing zeros are added. If the string has more decimals than wanted,
                    // the loop runs zero times and the string stays as it is.
                    resultNumber = ZeroPadDecimalPlaces(resultNumber, numPlaces - currNumberOfDecimalPlaces);
                }

                return resultNumber;

            } // end if
        }

        
        /// <summary>
        /// Appends numZerosPad zeros. A zero or negative count leaves the string unchanged.
        /// </summary>
        private static string ZeroPadDecimalPlaces(string stringToPad, int numZerosPad)
        {
            // pad with zeros

            for (int i = 0; i < numZerosPad; i++) stringToPad += "0";
            return stringToPad;
        }




        /// <summary>
        ///  Truncates/pads a double to a certain number of sig figures and then converts 
        ///    the double to a string representation.
        /// </summary>
        /// <param name="value">The double to convert to a string.</param>
        /// <param name="sigFigures">Number of significant figures to keep after truncation/padding.</param>
        /// <returns>A string representation of the double, truncated/padded to the 
        ///   specified number of significant figures.</returns>
        public static string SignificantFigures(this double value, int sigFigures)
        {

            // Zero, NaN and the infinities return early, because the Log10 step in RoundSigFigs
            // needs a finite, non-zero value.
            var currentNumberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;

            // First, special cases
            if (value == 0) // all the code below assumes value != 0
            {
                return (0).ToString(currentNumberFormat);

            }

            else if (double.IsNaN(value))
            {
                return currentNumberFormat.NaNSymbol;
            }

            else if (double.IsPositiveInfinity(value))
            {
                return currentNumberFormat.PositiveInfinitySymbol;
            }

            else if (double.IsNegativeInfinity(value))
            {
                return currentNumberFormat.NegativeInfinitySymbol;
            }

            int decPlaces = 0;
            // This call throws ArgumentOutOfRangeException when sigFigures is outside 1 to 14. The
            // special values above return before that check is reached.
            double roundedNumber = RoundSigFigs(value, sigFigures, out decPlaces);
            if (roundedNumber == 0)
            {
                return (0.0).ToString(currentNumberFormat);
            }
            else
            {
                // "N" format adds group separators, e.g. 1234.5 with 1 place gives "1,234.5" in an
                // English culture. Results taking the else branch have no grouping.
                if (decPlaces > 0 && decPlaces < 100)
                {
                    var decFormat = currentNumberFormat.Clone() as System.Globalization.NumberFormatInfo;
                    string intermediateFormat = "{0:N" + decPlaces + "}";

                    string resultString = string.Format(decFormat, intermediateFormat, roundedNumber);

                    if (resultString.Contains(currentNumberFormat.NumberDecimalSeparator))
                    {
                        // Trailing zeros are trimmed only when a separator is present, so
                        // whole-number digits are never removed. Only "." is trimmed after that,
                        // so a culture that uses another separator keeps a trailing separator.
                        resultString = resultString.TrimEnd('0');
                        resultString = resultString.TrimEnd('.');
                    }

                    return resultString;

                }
                else
                {
                    return roundedNumber.ToString(currentNumberFormat);
                }

            }
        }

        /// <summary>
        /// decPlaces comes back 0 for the special values. Otherwise it is the number of decimals
        /// needed for numSigFigs digits, and it can be zero or negative for large values.
        /// </summary>
        private static double RoundSigFigs(double value, int numSigFigs, out int decPlaces)
        {
            decPlaces = 0;

            if (value == 0)
            {
                return value;
            }
            else if (double.IsNaN(value))
            {
                return double.NaN;
            }
            else if (double.IsPositiveInfinity(value))
            {
                return double.PositiveInfinity;
            }
            else if (double.IsNegativeInfinity(value))
            {
                return double.NegativeInfinity;
            }
            else if (numSigFigs < MinNumSigFigsDouble || numSigFigs > MaxNumSigFigsDouble)
            {
                // The parameter 'numSigFigs' should be greater than zero as there should be at least one 
                // sig fig shown. The upper bound of 'numSigFigs' we've chosen is 14 (MaxNumSigFigsDouble).

                string invalidNumSigFigs = "numSigFigs should be between 1 and 14.";

                throw new ArgumentOutOfRangeException(
                    "numSigFigs", value, invalidNumSigFigs);
            }



            // decPlaces equals sig figs minus 1 minus the decimal exponent, e.g. 0.012345 with 3
            // figures gives 3 - 1 - (-2) = 4, which rounds to 0.0123.
            decPlaces = numSigFigs - 1 - (Int32)Math.Floor(Math.Log10(Math.Abs(value)));
            // Math.Round accepts only 0 to 15 decimals, so values outside this range take the
            // scaling path instead.
            if (decPlaces > 0 && decPlaces < 15)
            {
                return Math.Round(value, decPlaces, MidpointRounding.AwayFromZero);
            }
            else
            {
                // The value is scaled into the range 0.1 to 1 by the next power of ten, e.g. 12345
                // divided by 100000 gives 0.12345, which rounds to 3 places as 0.123 and then
                // multiplies back to 12300.
                double tempNum = Math.Pow(10, Math.Ceiling(Math.Log10(Math.Abs(value))));

                return Math.Round(value / tempNum, numSigFigs, MidpointRounding.AwayFromZero) * tempNum;
            }
        }
    } // end public static class NumberFormattingHelpers
} // end namespace QuavaRia
