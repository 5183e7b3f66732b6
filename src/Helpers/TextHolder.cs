namespace Helpers
{
    /// <summary>
    /// Static text slot, as Charting.TextHolder; unset, it holds null.
    /// </summary>
    internal sealed class TextHolder
    {
        internal static string Text;
    }
}
