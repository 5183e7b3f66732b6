namespace Generated
{
    /// <summary>
    /// The text a passed or failed rule condition carries as its error message, and the sample column's empty cell
    /// text (empty).
    /// </summary>
    internal sealed class StringHolder
    {
        internal static readonly string Value = string.Empty;
    }

    /// <summary>
    /// The culture the column builders format numbers with (unset: the formatter's default).
    /// </summary>
    internal sealed class CultureHolder
    {
        internal static System.Globalization.CultureInfo Culture;
    }

    /// <summary>
    /// Ordinal, case-sensitive text equality (two nulls are equal).
    /// </summary>
    internal sealed class StringEqualityComparer
    {
        internal static bool AreEqual(string first, string second) => first == second;
    }

    /// <summary>
    /// The numerical formatting a matrix without one of its own is shown with.
    /// </summary>
    internal sealed class MatrixNumericalFormattingHolder
    {
        internal static NormeRex.Data.Xml.MatrixNumericalFormatting Value => NormeRex.Data.DoubleFormatting.DefaultMatrixFormatting;
    }

    /// <summary>
    /// Two numerical formattings are equal when their type and precision are.
    /// </summary>
    internal sealed class MatrixNumericalFormattingComparer
    {
        internal static bool AreEqual(NormeRex.Data.Xml.MatrixNumericalFormatting first, NormeRex.Data.Xml.MatrixNumericalFormatting second)
        {
            if (first == null || second == null)
                return first == second;
            return first.Type == second.Type && first.Precision == second.Precision;
        }
    }
}
