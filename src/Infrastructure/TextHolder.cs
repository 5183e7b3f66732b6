namespace Infrastructure
{
    /// <summary>
    /// Static text slot, as Helpers.TextHolder; unset, it holds null.
    /// </summary>
    internal sealed class TextHolder
    {
        internal static string Text;
    }
}
