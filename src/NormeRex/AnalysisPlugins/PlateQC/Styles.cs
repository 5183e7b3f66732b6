namespace NormeRex.AnalysisPlugins.PlateQC
{
    /// <summary>
    /// The colours of the plate QC report's tables.
    /// </summary>
    public static class Styles
    {
        /// <summary>
        /// The back colour of a table row that carries a pass or fail mark (rows without a mark are yellow).
        /// </summary>
        public static readonly string RedTableRowBackColor = "MistyRose";
    }
}
