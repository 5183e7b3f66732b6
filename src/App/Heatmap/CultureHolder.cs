using System.Globalization;

namespace App.Heatmap
{
    /// <summary>
    /// The culture the matrix cell and heatmap legend values are formatted with; while it is unset
    /// (null) the formatting helpers use the invariant culture.
    /// </summary>
    internal sealed class CultureHolder
    {
        internal static CultureInfo Culture;
    }
}
