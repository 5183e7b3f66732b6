/*
 * Turns raw text values into normalized string arrays for three data kinds.
 * ValueParserBase.ParseValues runs NormalizeValue on each value, then passes the whole array to
 * ValidateValues before returning it. NumericParserBase replaces blank entries with "0" and throws
 * the subclass's exception when its HasValidValues rule fails. The list and single numeric parsers
 * differ only in that rule, their message and their exception type. The text parser returns values
 * unchanged and accepts anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Import;

namespace App.Runtime.Helpers
{
    abstract class ValueParserBase
    {
        protected abstract DataType ParsedDataType { get; }

        protected abstract string NormalizeValue(string value);
        protected abstract void ValidateValues(IReadOnlyList<string> values);

        public string[] ParseValues(IEnumerable<string> values)
        {
            // ToArray runs every normalization before validation starts, so validation sees
            // normalized values and a blank line counts as the number 0.
            var result = values.Select(NormalizeValue).ToArray();
            ValidateValues(result);
            return result;
        }
    }

    class ListNumericParser : NumericParserBase
    {
        public ListNumericParser() { }

        protected override DataType ParsedDataType => DataType.ListNumeric;
        protected override string ExpectedFormatMessage => "The raw data should contain numerical values on separate lines.";

        /// <summary>
        /// Empty input fails here because of Any(). For example, ["1.5", "", "2"] is normalized to
        /// ["1.5", "0", "2"] and passes.
        /// </summary>
        protected override bool HasValidValues(IReadOnlyList<string> values) =>
           values.Any() && values.All(IsNumber);

        protected override Exception CreateException(string message)
        {
            return new InvalidListNumericException(message);
        }
    }
    class SingleNumericParser : NumericParserBase
    {
        public SingleNumericParser() { }

        protected override DataType ParsedDataType => DataType.SingleNumeric;
        protected override string ExpectedFormatMessage => "The raw data should contain exactly one numerical value.";

        /// <summary>
        /// Exactly one value is required. A single blank line becomes ["0"] and passes, while ["1",
        /// "2"] fails.
        /// </summary>
        protected override bool HasValidValues(IReadOnlyList<string> values) => 
            values.Count == 1 && IsNumber(values[0]);

        protected override Exception CreateException(string message)
        {
            return new InvalidSingleNumericException(message);
        }
    }
    class ListTextParser : ValueParserBase
    {
        public ListTextParser() { }

        protected override DataType ParsedDataType => DataType.ListText;

        protected override string NormalizeValue(string value) => value;

        protected override void ValidateValues(IReadOnlyList<string> values)
        { }
    }

    abstract class NumericParserBase : ValueParserBase
    {
        private const string DefaultNumber = "0";

        protected abstract string ExpectedFormatMessage { get; }

        protected abstract bool HasValidValues(IReadOnlyList<string> values);

        protected abstract Exception CreateException(string message);

        /// <summary>
        /// Null, empty or whitespace-only entries become "0". Other entries are kept as they are,
        /// without trimming.
        /// </summary>
        protected override string NormalizeValue(string value) => !string.IsNullOrWhiteSpace(value) ? value : DefaultNumber;

        protected override void ValidateValues(IReadOnlyList<string> values)
        {
            if (HasValidValues(values))
                return;

            // Combines the data type name with the subclass's format hint before the
            // subclass-specific exception is thrown.
            var errorMessage = $"The file does not contain a valid data for type {ParsedDataType}. {ExpectedFormatMessage}";
            throw CreateException(errorMessage);
        }

        /// <summary>
        /// Parsing uses the current culture, so the accepted decimal separator depends on the
        /// machine settings. Float allows surrounding whitespace, a sign, a decimal point and an
        /// exponent, but not thousands separators.
        /// </summary>
        protected bool IsNumber(string text) => 
            double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double _);

    }
}
