namespace ReportBuilders
{
    /// <summary>
    /// The text the report builders put where a value is missing (a colour, a title, a converter key): empty.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static readonly string Value = string.Empty;
    }

    /// <summary>
    /// The culture the report converter writes its CSV lists with (unset: the CSV formatter's default).
    /// </summary>
    internal sealed class CultureInfoHolder
    {
        internal static System.Globalization.CultureInfo Value;
    }

    /// <summary>
    /// The colour names the report builders give their text.
    /// </summary>
    internal static class ReportPrefixes
    {
        internal const string Black = "Black";
    }

    internal static class PageBreakCast
    {
        /// <summary>
        /// The element as a page break, or null for null or any other element.
        /// </summary>
        internal static NormeRex.Data.Xml.PageBreak AsPageBreak(object value) => value as NormeRex.Data.Xml.PageBreak;
    }

    internal static class StockImageTypeReset
    {
        /// <summary>
        /// A matrix table's endpoint and field reps take their icon from the rep alone: no icon is passed in.
        /// </summary>
        internal static void ResetStockImageType(ref NormeRex.Data.Xml.StockImageType? stockImageType) => stockImageType = null;
    }
}
