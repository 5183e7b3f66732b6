// Stand-in for the outside library Aspose.Cells, handing the work on to ClosedXML/NPOI.
using System;
using System.Text;

namespace Aspose.Cells
{
    /// <summary>
    /// Reference and unit helpers (A1 names, pixels at <see cref="DPI"/>).
    /// </summary>
    public static class CellsHelper
    {
        internal const int MaxRowIndex = 1048575;
        internal const int MaxColumnIndex = 16383;

        /// <summary>Screen resolution used for every pixel conversion (96 unless set).</summary>
        public static double DPI { get; set; } = 96;

        internal static string CellIndexToName(int row, int column)
        {
            return ColumnIndexToName(column) + (row + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string ColumnIndexToName(int column)
        {
            var sb = new StringBuilder();
            int dividend = column + 1;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                sb.Insert(0, (char)('A' + modulo));
                dividend = (dividend - modulo) / 26;
            }

            return sb.ToString();
        }

        internal static int ColumnNameToIndex(string columnName)
        {
            int column = 0;
            foreach (char ch in columnName.ToUpperInvariant())
            {
                if (ch < 'A' || ch > 'Z')
                    throw new ArgumentException("Invalid column name: " + columnName);
                column = column * 26 + (ch - 'A' + 1);
            }

            return column - 1;
        }

        internal static void CellNameToIndex(string cellName, out int row, out int column)
        {
            ParseReference(cellName, out row, out column);
            if (row < 0 || column < 0)
                throw new ArgumentException("Invalid cell name: " + cellName);
        }

        /// <summary>
        /// Parses "B3", "$B$3", "$B" (row -1) or "$3" (column -1).
        /// </summary>
        internal static void ParseReference(string reference, out int row, out int column)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            string s = reference.Trim().Replace("$", string.Empty);
            int i = 0;
            while (i < s.Length && char.IsLetter(s[i]))
                i++;
            string letters = s.Substring(0, i);
            string digits = s.Substring(i);
            if (letters.Length == 0 && digits.Length == 0)
                throw new ArgumentException("Invalid cell reference: " + reference);
            if (digits.Length > 0)
            {
                foreach (char ch in digits)
                {
                    if (!char.IsDigit(ch))
                        throw new ArgumentException("Invalid cell reference: " + reference);
                }
            }

            column = letters.Length == 0 ? -1 : ColumnNameToIndex(letters);
            row = digits.Length == 0 ? -1 : int.Parse(digits, System.Globalization.CultureInfo.InvariantCulture) - 1;
            if (column > MaxColumnIndex || row > MaxRowIndex || (digits.Length > 0 && row < 0))
                throw new ArgumentException("Invalid cell reference: " + reference);
        }

        internal static int PointsToPixels(double points)
        {
            return (int)Math.Round(points * DPI / 72.0);
        }

        internal static double PixelsToPoints(double pixels)
        {
            return pixels * 72.0 / DPI;
        }

        /// <summary>Column width in characters of the default font to pixels.</summary>
        internal static int WidthToPixels(double width)
        {
            if (width <= 0)
                return 0;
            double px = width < 1 ? width * 12.0 : width * 7.0 + 5.0;
            return (int)Math.Round(px * DPI / 96.0);
        }

        internal static double PixelsToWidth(double pixels)
        {
            double px = pixels * 96.0 / DPI;
            if (px <= 0)
                return 0;
            return px < 12 ? px / 12.0 : (px - 5.0) / 7.0;
        }
    }
}
