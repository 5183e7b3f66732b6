namespace App.Expressions
{
    /// <summary>
    /// Static shared slot; it is null until something assigns it.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static string Text;
    }
}
