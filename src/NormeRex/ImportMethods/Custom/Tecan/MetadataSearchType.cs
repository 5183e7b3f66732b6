namespace NormeRex.ImportMethods.Custom.Tecan
{
    /// <summary>
    /// Layout of a metadata entry in the sheet.
    /// </summary>
    internal enum MetadataSearchType
    {
        /// <summary>
        /// Two columns, first column is key, second column is value.
        /// </summary>
        Separated,
        /// <summary>
        /// One column, containing: `Key:Value`.
        /// </summary>
        Csv
    }
}
