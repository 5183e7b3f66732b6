using NormeRex.Data.Xml;
using System.Globalization;

/// <summary>
/// The formatting routines that need to be used anywhere 
/// where the user/researcher is supposed to be presented
/// with a double value through the UI.
/// </summary>
namespace NormeRex.Data
{
    public static class DoubleFormatting
    {
        /// <summary>
        /// Six places, used as both the significant-figure count and the precision of the default
        /// formats.
        /// </summary>
        public static byte DefaultFormatPrecision { get => 6; }

        /// <summary>
        /// Returns a new instance on each access, so callers can change it without affecting
        /// others.
        /// </summary>
        public static Xml.NumericalFormatting DefaultMtaFormatting => new Xml.NumericalFormatting()
        {
            Precision = DefaultFormatPrecision,
            Type = NumericalFormattingType.SignificantFigures
        };
        public static MatrixNumericalFormatting DefaultMatrixFormatting => new MatrixNumericalFormatting()
        {
            Precision = DefaultFormatPrecision,
            Type = MatrixNumericalFormattingType.SignificantFigures
        };

        public static string Format(this double value, Xml.NumericalFormatting formatting, string units, CultureInfo culture = null)
        {
            // A null formatting falls back to 6 significant figures. The units are appended with
            // no separator.
            var f = formatting ?? DefaultMtaFormatting;
            return Format(value, f.Type, f.Precision, culture) + units;
        }

        public static string Format(this double value, Xml.NumericalFormatting formatting, CultureInfo culture = null) => Format(value, formatting, "", culture);
        /// <summary>
        /// Unlike the Xml.NumericalFormatting overload, a null formatting here is not replaced with
        /// the default before Convert is called.
        /// </summary>
        public static string Format(this double value, MatrixNumericalFormatting formatting, string units, CultureInfo culture = null) => Format(value, formatting.Convert(), units, culture);
        public static string Format(this double value, MatrixNumericalFormatting formatting, CultureInfo culture = null) => Format(value, formatting.Convert(), culture);

        /// <summary>
        /// Any type not listed below, such as All, goes to Raw, which ignores the precision.
        /// </summary>
        public static string FormatRaw(this double value, CultureInfo cultureInfo = null) => Format(value, NumericalFormattingType.All, 0, cultureInfo);
        public static string Format(this double value, CultureInfo cultureInfo = null) => Format(value, DefaultMtaFormatting, cultureInfo);

        public static string Format(this double value, NumericalFormattingType type, int precision, CultureInfo cultureInfo = null)
        {
            return type switch
            {
                NumericalFormattingType.DecimalPlaces => DoubleFormattingTypes.DecimalPlaces(value, precision, cultureInfo),
                NumericalFormattingType.SignificantFigures => DoubleFormattingTypes.SignificantFigures(value, precision, cultureInfo),
                NumericalFormattingType.Scientific => DoubleFormattingTypes.Scientific(value, precision, cultureInfo),
                _ => DoubleFormattingTypes.Raw(value, cultureInfo)
            };
        }

    }

    public static class DoubleFormattingTypes
    {
        /// <summary>
        /// Formats the value for the <paramref name="numPlaces"/> after the decimal 
        /// point.  Decimal values are rounded away from 0.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="numPlaces"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string DecimalPlaces(this double value, int numPlaces, CultureInfo cultureInfo = null)
        {
            // Negative place counts throw. For example, 2.345 with 2 places rounds to 2.35, and
            // -2.345 rounds to -2.35.
            if (numPlaces < 0)
                throw new System.ArgumentException("Only non-negative values are allowed.", nameof(numPlaces));

            if (cultureInfo is null)
                cultureInfo = CultureInfo.InvariantCulture;
            double rounded = System.Math.Round(value, numPlaces, System.MidpointRounding.AwayFromZero);
            // "F" with the same count pads with zeros, so 1 with 3 places gives "1.000".
            return rounded.ToString($"F{numPlaces}", cultureInfo);
        }

        #region Sig Figs

        /// <summary>
        /// Returns null for finite values, so callers can tell "format it normally" apart from a
        /// special symbol.
        /// </summary>
        private static string IsNanOrInfinityFormat(double value, System.Globalization.NumberFormatInfo outputProvider)
        {
            if (double.IsNaN(value))
            {
                return outputProvider.NaNSymbol;
            }
            if (double.IsPositiveInfinity(value))
            {
                return outputProvider.PositiveInfinitySymbol;
            }
            if (double.IsNegativeInfinity(value))
            {
                return outputProvider.NegativeInfinitySymbol;
            }
            return null;
        }

        /// <summary>
        /// Formats the value for the <paramref name="sigFigures"/> number of significant digits.
        /// Values are rounded away from 0.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sigFigures"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string SignificantFigures(this double value, int sigFigures, CultureInfo cultureInfo = null)
        {
            if (cultureInfo is null)
                cultureInfo = CultureInfo.InvariantCulture;

            var outputNumberFormat = cultureInfo.NumberFormat;

            string isNanOrInfinityFormat = IsNanOrInfinityFormat(value, outputNumberFormat);
            if (!(isNanOrInfinityFormat is null))
                return isNanOrInfinityFormat;

            // Zero is handled here because Log10(0) is negative infinity and would break the
            // decimal-place calculation.
            if (value == 0)
                return 0d.ToString(outputNumberFormat);

            // For example, 123.456 with 4 figures gives Floor(Log10)=2, so 1 decimal place and
            // 123.5.
            var rounded = RoundAwayFromZero(value, sigFigures, out var decimalPlaces);

            // Guards against rounding that ends in zero before the decimal-place formatting is
            // applied.
            if (rounded == 0)
                return 0d.ToString(outputNumberFormat);

            // "F" keeps trailing zeros, so 1.5 with 3 figures prints as "1.50". Results with no
            // decimal places print in the default format.
            if (decimalPlaces > 0 && decimalPlaces < 100)
                return string.Format(outputNumberFormat, "{0:F" + decimalPlaces + "}", rounded);

            return rounded.ToString(outputNumberFormat);
        }

        private static double RoundAwayFromZero(double value, int sigFigures, out int decimalPlaces)
        {
            decimalPlaces = 0;
            if (value == 0 || double.IsNaN(value) || double.IsPositiveInfinity(value) || double.IsNegativeInfinity(value))
            {
                return value;
            }
            const int maximumNumberOfSignificantDigitsSupported = 14;
            // Only 1 to 14 figures are accepted, even though the message says 15. Note that the
            // value, not sigFigures, is passed as the actual value.
            if (sigFigures < 1 || sigFigures > maximumNumberOfSignificantDigitsSupported)
                throw new System.ArgumentOutOfRangeException(nameof(sigFigures), value, "The sigFigures argument must be between >= 1 and <= 15.");

            var d = System.Math.Log10(System.Math.Abs(value));
            // For example, 0.001234 with 3 figures gives Floor(Log10)=-3, so 5 decimal places and
            // 0.00123.
            decimalPlaces = sigFigures - 1 - (int)System.Math.Floor(d);
            // Decimal rounding avoids binary midpoint errors. Values beyond decimal's range would
            // throw on the cast.
            if (decimalPlaces > 0 && decimalPlaces < 15)
            {
                return (double)System.Math.Round((decimal)value, decimalPlaces, System.MidpointRounding.AwayFromZero);
            }
            // Large values, or cases needing 15 or more decimal places, are scaled to below 1. For
            // example, 98765 with 2 figures becomes 0.98765, rounds to 0.99, then becomes 99000.
            var power = System.Math.Pow(10, System.Math.Ceiling(d));
            return (double)System.Math.Round((decimal)(value / power), sigFigures, System.MidpointRounding.AwayFromZero) * power;
        }

        #endregion

        #region Math

        /// <summary>
        /// Truncates toward negative infinity, so -1.25 at 1 place gives -1.3. A large
        /// decimalPlaces can overflow the decimal multiplication.
        /// </summary>
        public static double RoundDown(decimal i, int decimalPlaces)
        {
            var power = System.Convert.ToDecimal(System.Math.Pow(10, decimalPlaces));
            return (double)(System.Math.Floor(i * power) / power);
        }

        #endregion

        #region Raw

        /// <summary>
        /// Formats a number as the full, unrounded value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string Raw(this double value, CultureInfo cultureInfo = null)
        {
            if (cultureInfo is null)
                cultureInfo = CultureInfo.InvariantCulture;

            return value.ToString(cultureInfo);
        }

        #endregion

        #region Scientific

        /// <summary>
        /// Formats a number in scientific format with the given number of decimal places for precision.  This method highlights, in
        /// an obvious manner, "zero" data, i.e. noise which persists through the form 0.00x(1/2/3/etc).  It will also hide small bits
        /// of noise in positive number, but it is not as obvious that its true.  If you don't want a lot of zero's after your number,
        /// round the value before using scientific notations.  Typically AXI and Gemini read to 1.0 +/- 0.5, not 1.0 +/- 0.005.  The
        /// former would be treated properly using Scientific formatting, the latter might not.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="precision"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string Scientific(this double value, int precision, CultureInfo cultureInfo = null)
        {
            if (precision < 0)
                throw new System.ArgumentException("Only non-negative values are allowed.", nameof(precision));

            if (cultureInfo is null)
                cultureInfo = CultureInfo.InvariantCulture;
            // For example, 1234.5 with precision 2 uses "0.00E+00" and gives "1.23E+03". The
            // exponent always shows its sign and at least two digits.
            return value.ToString(GetScientificFormat(precision), cultureInfo);
        }

        public static string GetScientificFormat(int precision)
        {
            string decimals = precision > 0 ? ("." + new string('0', precision)) : "";
            return ("0" + decimals + "E+00");
        }

        /// <summary>
        /// Precision zero or below returns an empty format string rather than "0".
        /// </summary>
        public static string GetDecimalPlacesFormat(int precision)
        {
            if (precision <= 0)
                return "";
            return ("0." + new string('0', precision));
        }

        #endregion
    }

    [System.Obsolete("Used in legacy analysis plugins exclusively.")]
    public static class NumericalFormatting
    {
        /// <summary>
        /// Formats the value for the <paramref name="numPlaces"/> after the decimal 
        /// point.  Decimal values are rounded away from 0.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="numPlaces"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string DecimalPlaces(double value, int numPlaces, CultureInfo cultureInfo = null) => DoubleFormattingTypes.DecimalPlaces(value, numPlaces, cultureInfo);
        /// <summary>
        /// Formats the value for the <paramref name="sigFigures"/> number of significant digits.
        /// Values are rounded away from 0.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="sigFigures"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static string SignificantFigures(double value, int sigFigures, CultureInfo cultureInfo = null) => DoubleFormattingTypes.SignificantFigures(value, sigFigures, cultureInfo);
    }
}
