/*
 * Turns numeric text into display strings under several formats, reconciling the invariant
 * culture's currency decimal separator with the current culture's. Format dispatches on the chosen
 * format to one of five helpers. FormatFixedWidth reuses NormalizeDecimal; the others parse the
 * text themselves, either by first swapping an invariant separator for the local one or by
 * choosing the culture to parse with according to which separator appears. Results are rendered
 * with the current culture, and bad input surfaces as parse exceptions or as
 * ArgumentOutOfRangeException or InvalidOperationException carrying text from ErrorMessages.
 */
using System;

namespace PlateControls
{
    static class NumericFormatter
    {
        /// <summary>
        /// Convert a number to a string, accounting for local number format.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <returns></returns>
        internal static string NormalizeDecimal(string number)
        {
            // Both separators come from the currency settings, not the plain number settings; the
            // invariant culture's one is a period.
            string localSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            string invariantSeparator = System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator;

            // The swap happens only when the local separator is absent, e.g. "3.5" becomes "3,5"
            // in a comma culture; text already holding the local separator is parsed as it stands.
            if (number.Contains(localSeparator) == false)
            {
                if (number.Contains(invariantSeparator) == true)
                {
                    // Only the first occurrence is replaced, and the +1 skips the one-character
                    // invariant separator.
                    number = number.Substring(0, number.IndexOf(invariantSeparator)) + localSeparator + number.Substring(number.IndexOf(invariantSeparator) + 1);
                }
            }

            // Parsing and re-formatting in the current culture drops redundant digits, so "2.50"
            // comes back as "2.5" in a period culture; text that does not parse throws
            // FormatException.
            double value = Double.Parse(number, System.Globalization.CultureInfo.CurrentCulture);
            return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Convert a number to an integer, accounting for local thousands and decimal point format.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <returns></returns>
        internal static string FormatInteger(string number)
        {
            // Text containing either of the two looked-up strings skips validation. Any other text
            // must parse as an invariant-culture int, with only an optional sign and surrounding
            // whitespace, or an InvalidOperationException is thrown, including for values beyond
            // the int range.
            if (number.Contains(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2222)) == true || number.Contains(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2225)) == true) { }  //ignore                
            else
            {
                try
                {
                    int.Parse(number, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    throw new InvalidOperationException(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2228));
                }
            }

            double value;
            // The presence of the invariant separator decides the parsing culture, so "12.7"
            // parses as 12.7 even in a comma culture, while "12,7" there is parsed with the
            // current culture.
            if (number.Contains(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator) == true)
            {
                value = Double.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                value = Double.Parse(number, System.Globalization.CultureInfo.CurrentCulture);
            }
            // Values above int.MaxValue are rejected before the cast; Math.Round without a mode
            // rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            if (value > 2147483647) throw new ArgumentOutOfRangeException(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2325));
            int rounded = (int)Math.Round(value, 0);

            return rounded.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Convert a number to required number of significant figures, accounting for local number format.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <param name="figures">The required significant figures.</param>
        /// <returns></returns>
        internal static string FormatSigFigs(string number, int figures)
        {
            // figures must be at least one; the same looked-up message is used by FormatFixedWidth
            // and FormatDecimalPlaces.
            if (figures <= 0) throw new ArgumentOutOfRangeException(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2352));            

            double value;
            // Same culture choice as in FormatInteger: invariant if the period separator appears,
            // otherwise current.
            if (number.Contains(System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator) == true)
            {
                value = Double.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                value = Double.Parse(number, System.Globalization.CultureInfo.CurrentCulture);
            }

            // Zero is returned early as a looked-up string, because Log10 of zero is negative
            // infinity and the scaling below would break.
            if (value == 0) return (ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2387));

            // The sign is stripped here and put back as a looked-up prefix at the end, so the
            // logarithm only ever sees positive values.
            bool negative = true;
            if (value < 0)
            {
                negative = true;      //make positive
                value = (value * -1);
            }
            else negative = false;

            // Example with 1234.5 and figures 2: exponent 3, mantissa 1.2345, scaled 12.345,
            // roundedDigits 12, result 12 * 10^(3-2+1) = 1200. Adding 0.5 before flooring rounds
            // halves upward.
            double exponent = Math.Floor(Math.Log10(value));
            double mantissa = value / (Math.Pow(10, exponent));
            double scaled = mantissa * (Math.Pow(10, (figures - 1)));
            int roundedDigits = (int)Math.Floor(scaled + 0.5);
            double result = (roundedDigits * (Math.Pow(10, (exponent - figures + 1))));
            // Default double formatting keeps no trailing zeros, so 1.2 to three figures gives
            // scaled 120 and prints as "1.2", not "1.20".
            string text = result.ToString(System.Globalization.CultureInfo.CurrentCulture);

            if (negative == true) text = ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2390) + text;

            return text;
        }

        /// <summary>
        /// Convert a number to required fixed number of characters, accounting for local number format, and 
        /// padded with zeros.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <param name="width">The required number of total characters.</param>
        /// <returns></returns>
        internal static string FormatFixedWidth(string number, int width)
        {
            if (width <= 0) throw new ArgumentOutOfRangeException(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2352));            

            string normalized = NormalizeDecimal(number);            
            // Text no longer than width comes back unchanged; e.g. width 4 with "3.14159" keeps
            // "3.1" before the marker is appended.
            if (normalized.Length <= width) return normalized;

            // The cut is taken from the normalized text. It keeps width - 1 characters, so the
            // appended marker brings the total to width.
            string truncated = (normalized.Substring(0, width - 1));
            truncated += ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2393);

            return truncated;
        }

        /// <summary>
        /// Convert a number to required decimal places, accounting for local number format, and 
        /// padded with zeros.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <param name="places">The required number of decimal places.</param>
        /// <returns></returns>
        internal static string FormatDecimalPlaces(string number, int places)
        {
            // Zero places is allowed; only negative counts throw.
            if (places < 0) throw new ArgumentOutOfRangeException(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2352));
           

            // The same separator swap as in NormalizeDecimal, so parsing below always uses the
            // current culture.
            string localSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            string invariantSeparator = System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator;

            if (number.Contains(localSeparator) == false)
            {
                if (number.Contains(invariantSeparator) == true)
                {
                    number = number.Substring(0, number.IndexOf(invariantSeparator)) + localSeparator + number.Substring(number.IndexOf(invariantSeparator) + 1);
                }
            }

            double value = Double.Parse(number, System.Globalization.CultureInfo.CurrentCulture);
            // Halves round away from zero here, unlike FormatInteger, so 2.5 with zero places
            // gives 3.
            double rounded = Math.Round(value, places, MidpointRounding.AwayFromZero);

            // With zero places the rounded value is returned directly, skipping all padding.
            if (places == 0) return(rounded.ToString(System.Globalization.CultureInfo.CurrentCulture));            
            
                       
            // The branch taken depends on whether the text contains either of the two looked-up
            // strings.
            if (number.Contains(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2222)) == false && number.Contains(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2225)) == false)
            {
                if (places > 0)
                {
                    number = number + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                    for (int i = 0; i < places; i++)
                        number = number + (ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2387));
                }
            }
            else
            {
                // The first looked-up string is searched first, then the second. The characters
                // after it are counted, and if there are fewer than places, the original text is
                // padded with another looked-up string and returned without rounding.
                int separatorIndex;
                if (number.Contains(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2222)) == true) separatorIndex = number.IndexOf(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2222));
                else separatorIndex = number.IndexOf(ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2225));
                string fraction = number.Substring(separatorIndex + 1);
                int digits = fraction.Length;

                if (digits < places)
                {
                    for (; digits < places; digits++)
                        number = number + (ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2387));
                    return number;
                }
            }
                        
            string text = rounded.ToString(System.Globalization.CultureInfo.CurrentCulture);
            // Rounded text without a local separator, e.g. 3 from 3.0, gets the separator plus
            // places padding strings.
            if (places > 0 && text.Contains(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) == false)
            {
                text = text + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                for (int i = 0; i < places; i++)
                    text = text + (ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2387));
                return text;
            }
            else
            {
                // missing is how many fraction characters fall short. For "1,5" in a comma culture
                // with places 3: index 1, length 3, separator length 1, so 3 - (3 - 1 - 1) = 2
                // strings are appended. Zero or less appends nothing.
                int missing = places - (text.Length - text.IndexOf(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) - System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator.Length);
                for (; missing > 0; missing--)
                    text = text + (ErrorMessages.c877bb7faa708ae7694c5450bc186cdb6(2387));
                return text;
            }
        }

        /// <summary>
        /// Convert a number to several different formats according to the passed 'numeric format'.
        /// </summary>
        /// <param name="number">The input number.</param>
        /// <param name="places">The precision used by the chosen format.</param>
        /// <param name="numericFormat">The required numeric format.</param>
        /// <returns></returns>
        internal static string Format(string number, int places, WPFPlateControl.Enumerations.NumericFormat numericFormat)
        {
            // places is reused as decimal places, width or significant figures depending on the
            // format; FormatInteger ignores it, and any other value falls back to
            // NormalizeDecimal.
            switch (numericFormat)
            {
                case WPFPlateControl.Enumerations.NumericFormat.DecimalPlaces:
                    return FormatDecimalPlaces(number, places);
                case WPFPlateControl.Enumerations.NumericFormat.FixedWidth:
                    return FormatFixedWidth(number, places);
                case WPFPlateControl.Enumerations.NumericFormat.SigFigs:
                    return FormatSigFigs(number, places);
                case WPFPlateControl.Enumerations.NumericFormat.Integer:
                    return FormatInteger(number);
                default:
                    return NormalizeDecimal(number);
            }
        }
    }
}
