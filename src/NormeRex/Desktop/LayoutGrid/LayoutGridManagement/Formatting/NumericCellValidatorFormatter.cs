/*
 * Validates and converts numeric cell text between two forms. Stored data is text in the invariant
 * culture, while the visual text is shown and typed in the current culture. ToVisual also applies
 * the per-matrix numeric formatting picked by the matrix index of the address. Validate and ToData
 * both work on the current-culture visual form, and ToVisual works on the invariant data form.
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
    public class NumericCellValidatorFormatter : ICellValidatorFormatter
    {
        private readonly IReadOnlyList<MatrixNumericalFormatting> numericalFormattings;

        public NumericCellValidatorFormatter(IReadOnlyList<MatrixNumericalFormatting> numericalFormattings = null)
        {
            // A null list is allowed; every matrix then gets default formatting.
            this.numericalFormattings = numericalFormattings;
        }

        private IReadOnlyList<MatrixNumericalFormatting> NumericalFormattings
        {
            get
            {
                return this.numericalFormattings;
            }
        }

        /// <summary>
        /// Checks the text as the user typed it, in the current culture, and only tests that it
        /// parses as a number; the parsed value is discarded.
        /// </summary>
        public bool Validate(DataPointReference address, string value)
        {
            double _;

            return Double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
        }

        public string ToVisual(DataPointReference address, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Stored text is parsed with the invariant culture, so a non-numeric stored value
            // throws FormatException here.
            var num = Double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);

            // A null list, or a matrix index past the list's end, falls back to a
            // default-constructed formatting, which the next check then treats as unformatted.
            var matrixNumericformat = NumericalFormattings?.ElementAtOrDefault(address.Matrix) ?? new MatrixNumericalFormatting();

            // With default formatting the number is shown in full in the current culture
            // rather than reformatted.
            if (matrixNumericformat.Equals(new MatrixNumericalFormatting()))
            {
                return num.ToString("R", CultureInfo.CurrentCulture);
            }

            return DoubleFormatting.Format(num, matrixNumericformat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// There is no empty-string shortcut here, so the text must parse in the current culture.
        /// With a comma-decimal culture, for example, "1,5" is stored as "1.5".
        /// </summary>
        public string ToData(DataPointReference address, string value)
        {
            var num = Double.Parse(value, NumberStyles.Float, CultureInfo.CurrentCulture);

            return num.ToString(CultureInfo.InvariantCulture);
        }
    }
}
