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
        /// <summary>The blank plate read for recovery (the TransformParameterSection of that id).</summary>
        Blank
    }
}
