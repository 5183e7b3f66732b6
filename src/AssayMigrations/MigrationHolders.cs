namespace AssayMigrations
{
    using System;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Holder of the exception the migrators' errors carry as their inner exception; never assigned, so it stays null.
    /// </summary>
    internal sealed class ExceptionHolder
    {
        internal static Exception LastException;
    }

    /// <summary>
    /// The raw data edit box used where an assay has no raw data section; never assigned, so it stays null (no template).
    /// </summary>
    internal sealed class RawDataEditBoxHolder
    {
        internal static assaySectionRawDataEditBox RawDataEditBox;
    }

    /// <summary>
    /// The analysis the supported measurements are read with besides the assay; never assigned, so it stays null
    /// (the assay's own configuration is read).
    /// </summary>
    internal sealed class MatrixTransformAnalysisHolder
    {
        internal static MatrixTransformAnalysis CurrentAnalysis;
    }
}
