/*
 * Validates and converts string cells according to a formatting type chosen for each matrix by the
 * matrix index of the address. None passes text through unchanged. Numeric swaps the decimal
 * separator between the invariant culture (data) and the current culture (visual). Expression
 * delegates the translation to ExpressionHelper. Both separators are read once in the constructor,
 * so a culture change after construction is not reflected. An unhandled enum value throws
 * ArgumentOutOfRangeException in all three public methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting
{
    public class StringCellValidatorFormatter : ICellValidatorFormatter
    {
        private readonly IReadOnlyList<StringMatrixFormattingType> matrixFormattingTypes;

        /// <summary>
        /// Separator used in stored data, read from the invariant culture.
        /// </summary>
        private readonly string invariantDecimalSeparator;

        /// <summary>
        /// Separator used on screen, read from the current culture when this instance is created.
        /// </summary>
        private readonly string currentDecimalSeparator;

        public StringCellValidatorFormatter(IReadOnlyList<StringMatrixFormattingType> matrixFormattingTypes)
        {
            this.matrixFormattingTypes = matrixFormattingTypes;
            this.invariantDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
            this.currentDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        private IReadOnlyList<StringMatrixFormattingType> MatrixFormattingTypes
        {
            get
            {
                return this.matrixFormattingTypes;
            }
        }

        public bool Validate(DataPointReference address, string value)
        {
            // A matrix index past the list's end yields the enum's default value instead of
            // throwing, so that matrix is handled as whatever type that default is.
            var matrixStringFormattingType = MatrixFormattingTypes.ElementAtOrDefault(address.Matrix);

            // None and Expression accept any text; Numeric requires text that parses as a number
            // in the current culture.
            switch (matrixStringFormattingType)
            {
                case StringMatrixFormattingType.None:
                case StringMatrixFormattingType.Expression:
                    return true;
                case StringMatrixFormattingType.Numeric:
                    return Double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string ToVisual(DataPointReference address, string value)
        {
            var matrixStringFormattingType = MatrixFormattingTypes.ElementAtOrDefault(address.Matrix);

            switch (matrixStringFormattingType)
            {
                case StringMatrixFormattingType.None:
                    return value;
                case StringMatrixFormattingType.Numeric:
                    return ToVisualNumeric(value);
                case StringMatrixFormattingType.Expression:
                    return ExpressionHelper.TranslateFromInvariantToCurrent(value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string ToData(DataPointReference address, string value)
        {
            var matrixStringFormattingType = MatrixFormattingTypes.ElementAtOrDefault(address.Matrix);

            switch (matrixStringFormattingType)
            {
                case StringMatrixFormattingType.None:
                    return value;
                case StringMatrixFormattingType.Numeric:
                    return ToDataNumeric(value);
                case StringMatrixFormattingType.Expression:
                    return ExpressionHelper.TranslateFromCurrentToInvariant(value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the separator text is swapped, with no parsing or reformatting, so the rest of the
        /// text stays as written. With a "." invariant separator and a "," current one, "3.25"
        /// becomes "3,25".
        /// </summary>
        private string ToVisualNumeric(string value)
        {
            return ReplaceSeparator(value, invariantDecimalSeparator, currentDecimalSeparator);
        }

        /// <summary>
        /// This is the inverse of ToVisualNumeric: "3,25" becomes "3.25" when the current separator
        /// is ",".
        /// </summary>
        private string ToDataNumeric(string value)
        {
            return ReplaceSeparator(value, currentDecimalSeparator, invariantDecimalSeparator);
        }

        /// <summary>
        /// Replaces every occurrence of the source separator. When both cultures share the same
        /// separator, the text is returned untouched.
        /// </summary>
        private string ReplaceSeparator(string value, string fromSeparator, string toSeparator)
        {
            if (!fromSeparator.Equals(toSeparator))
            {
                return value.Replace(fromSeparator, toSeparator);
            }

            return value;
        }
    }
}
