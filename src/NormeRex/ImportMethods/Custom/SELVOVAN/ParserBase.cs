/*
 * Gives each parser read access to one worksheet and shared rules for reading cells. Labels are
 * matched by anchored regular expressions over the whole first cell of a row, and the number comes
 * from a named group. Cell text becomes null for '-', NaN when it is not a number, and the parsed
 * value otherwise, using the invariant culture.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Aspose.Cells;

namespace NormeRex.ImportMethods.Custom.SELVOVAN
{
    internal abstract class ParserBase
    {
        private const string EmptyPointKey = "-";

        private const string WavelengthKey = "Wavelength";
        private const string ChromaticKey = "Chromatic";
        private const string CycleKey = "Cycle";

        /// <summary>
        /// Example: 'Wavelength: 450nm' gives 450; a space before 'nm' or any trailing text fails
        /// the match.
        /// </summary>
        private const string WavelengthRegex = @"^Wavelength:\s*(?<Wavelength>\d+)nm$";
        private const string ChromaticRegex = @"^Chromatic:\s*(?<Chromatic>\d+)$";
        private const string CycleRegex = @"^(Cycle|Interval):\s*(?<Cycle>\d+)$";

        protected Worksheet Worksheet { get; }

        protected ParserBase(Worksheet worksheet)
        {
            Worksheet = worksheet ?? throw new ArgumentNullException(nameof(worksheet));
        }

        protected string ReadValue(int row, int column)
            => Worksheet.Cells[row, column].StringValue;

        protected double? ParseWavelength(int row)
            => ParseRegexDouble(row, WavelengthRegex, WavelengthKey);

        protected double? ParseChromatic(int row)
            => ParseRegexDouble(row, ChromaticRegex, ChromaticKey);

        protected double? ParseAnyCycle(int row)
            => ParseRegexDouble(row, CycleRegex, CycleKey);

        private double? ParseRegexDouble(int row, string regex, string key)
        {
            var value = ReadValue(row, 0);
            var match = Regex.Match(value, regex);
            // The named groups capture digits only, so a match never yields null or NaN from
            // ParseDouble.
            return !match.Success ? null : ParseDouble(match.Groups[key].Value);
        }

        /// <summary>
        /// Returns fallbackValue, 0 by default, for any text that is not an integer or that
        /// overflows Int32.
        /// </summary>
        protected int ParseIntOrDefault(string value, int fallbackValue = 0)
            => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : fallbackValue;

        /// <summary>
        /// Only the '-' check trims; TryParse with NumberStyles.Number already allows surrounding
        /// whitespace, a sign and thousands separators.
        /// </summary>
        protected double? ParseDouble(string value)
            => value.Trim() == EmptyPointKey ? null : new double?(double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var result) ? result : double.NaN);
    }
}
