namespace Accessors
{
    /// <summary>
    /// Shared slot for the matrix formatting that needs no separate MTA formatting; while it is
    /// unset (null) every formatting given is converted.
    /// </summary>
    internal sealed class MatrixNumericalFormattingCache
    {
        internal static NormeRex.Data.Xml.MatrixNumericalFormatting CachedFormatting;
    }
}
