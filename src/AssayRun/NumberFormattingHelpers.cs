using System.Globalization;

namespace AssayRun
{
    /// <summary>
    /// The assay run's number formatting: QuavaRia's decimal places and significant figures, and a
    /// number written by its formatting options.
    /// </summary>
    public static class NumberFormattingHelpers
    {
        public static string DecimalPlaces(this double value, int numPlaces)
        {
            return QuavaRia.NumberFormattingHelpers.DecimalPlaces(value, numPlaces);
        }

        public static string SignificantFigures(this double value, int sigFigures)
        {
            return QuavaRia.NumberFormattingHelpers.SignificantFigures(value, sigFigures);
        }

        /// <summary>
        /// The number to the significant figures results take when they are given none (4, as a matrix's).
        /// </summary>
        public static string SignificantFigures(this double value)
        {
            return SignificantFigures(value, 4);
        }

        public static string Format(double value, NumberFormattingOptions numberFormattingOptions)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return ResultEndpoint.NATEXT;

            switch (numberFormattingOptions.Method)
            {
                case NumberFormattingOptions.FormatMethod.DecimalPlaces:
                    return DecimalPlaces(value, numberFormattingOptions.Places);
                case NumberFormattingOptions.FormatMethod.Exponent:
                    return value.ToString("E" + numberFormattingOptions.Places, CultureInfo.CurrentCulture);
                default:
                    return SignificantFigures(value, numberFormattingOptions.Places);
            }
        }

        /// <summary>
        /// The number as written by its formatting options, read back (rounded to the figures or places).
        /// </summary>
        public static double FormatToDouble(double value, NumberFormattingOptions numberFormattingOptions)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value;
            return double.Parse(Format(value, numberFormattingOptions), NumberStyles.Float, CultureInfo.CurrentCulture);
        }
    }
}
