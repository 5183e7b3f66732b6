namespace Conversions
{
    /// <summary>
    /// Text the protocol selection puts in its error message when the path changes: none, so an earlier load
    /// error is cleared.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static readonly string Text = string.Empty;
    }
}
