namespace XmlToExcel
{
    /// <summary>
    /// Messages of the group table writer.
    /// </summary>
    internal static class Resource1
    {
        internal const string ErrorGroupTableNodeNull = "The group table node is null.";
        internal const string ErrorRepOrientationVerticalNotSupportedWithMerge = "Merged columns are not supported with vertical rep orientation.";
        internal const string ErrorMsgWorkSheetNull = "The worksheet is null.";
        internal const string ErrorMsgLocationInfoNull = "The location info is null.";
        internal const string ErrorMsgeElementInfoNull = "The element info is null.";
    }
}
