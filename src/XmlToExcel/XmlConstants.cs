namespace XmlToExcel
{
    /// <summary>
    /// Attribute names of the report XML read by the text, hyperlink and watermark converters.
    /// </summary>
    internal static class XmlConstants
    {
        internal const string NameAttribute = "Id";
        internal const string HeightAttribute = "Height";
        internal const string MergeAttribute = "MergeColumns";
        internal const string SheetAttribute = "SheetName";
        internal const string EmptyString = "";
    }
}
