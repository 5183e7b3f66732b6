using System.Globalization;

namespace BuildInfo
{
    /// <summary>The culture analysis variable values are written with into fit expressions.</summary>
    internal sealed class CultureHolder
    {
        internal static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        /// <summary>The culture SeriesEditorExtensions tests a name for a list with; unset (null): the invariant culture.</summary>
        internal static CultureInfo Culture;
    }
}
