namespace Accessors
{
    /// <summary>
    /// Shared slot for the culture that CSV text is read and written with; while it is unset
    /// (null) the CSV helpers use the invariant culture.
    /// </summary>
    internal sealed class CultureHolder
    {
        internal static System.Globalization.CultureInfo Culture;
    }
}
