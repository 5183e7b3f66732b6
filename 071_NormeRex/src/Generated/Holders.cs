namespace Generated
{
    /// <summary>
    /// The text a passed or failed rule condition carries as its error message, and the sample column's empty cell
    /// text (empty).
    /// </summary>
    internal sealed class StringHolder
    {
        internal static readonly string Value = string.Empty;
    }
}
