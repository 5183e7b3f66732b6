using System.Globalization;

namespace BuildInfo
{
    /// <summary>The culture analysis variable values are written with into fit expressions.</summary>
    internal sealed class CultureHolder
    {
        internal static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
    }
}
