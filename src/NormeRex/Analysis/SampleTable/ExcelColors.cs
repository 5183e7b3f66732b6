namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// Row background colours of the sample table as the report's cells carry them (HTML colour text); None, no colour,
    /// is empty text, which the table generators read as "no row background".
    /// </summary>
    internal static class ExcelColors
    {
        internal const string None = "";
    }
}
