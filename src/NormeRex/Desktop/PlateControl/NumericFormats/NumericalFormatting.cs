namespace NormeRex.Desktop.PlateControl.NumericFormats
{
    using System;
    using System.Globalization;
    using NormeRex.Data;
    using Enumerations;

    /// <summary>
    /// Formats a well's stored value for display in the plate's numeric format. The decimal
    /// places and significant figures are the model's own (NormeRex.Data.DoubleFormattingTypes).
    /// </summary>
    internal static class NumericalFormatting
    {
        /// <summary>
        /// Formats the value text (in the invariant or the current culture) by the format:
        /// DecimalPlaces and SigFigs take formatData as their count, FixedWidth keeps at most
        /// formatData characters, Integer rounds to a whole number, Auto shows the value as it is.
        /// Text that is not a number is returned unchanged.
        /// </summary>
        internal static string FormatStringValue(string value, int formatData, NumericFormat numericFormat)
        {
            double number;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) &&
                !double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                return value;
            }

            switch (numericFormat)
            {
                case NumericFormat.DecimalPlaces:
                    return number.DecimalPlaces(Math.Max(0, formatData), CultureInfo.CurrentCulture);
                case NumericFormat.SigFigs:
                    return number.SignificantFigures(Math.Max(1, formatData), CultureInfo.CurrentCulture);
                case NumericFormat.Integer:
                    return Math.Round(number, MidpointRounding.AwayFromZero).ToString(CultureInfo.CurrentCulture);
                case NumericFormat.FixedWidth:
                    var text = number.ToString(CultureInfo.CurrentCulture);
                    return formatData > 0 && text.Length > formatData ? text.Substring(0, formatData) : text;
                default:
                    return number.ToString(CultureInfo.CurrentCulture);
            }
        }
    }
}
