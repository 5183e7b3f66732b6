namespace NormeRex.PlugIns.DataImport
{
    /// <summary>
    /// Kinds of import target. Other covers anything not listed.
    /// </summary>
    public enum ImportTargetKnownType
    {
        Measurements,
        FieldData,
        SampleIDs,
        ContainerIDs,
        ExpressionBySampleGroup,
        Entry,
        ListOfParameters,
        LayoutOfParameters,
        Other,
        /// <summary>The blank plate read for recovery (028's parameter table section of that id).</summary>
        Blank
    }
}
