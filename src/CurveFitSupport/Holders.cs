using System.Globalization;
using NormeRex.PlugIns.PropertyGrid;

namespace CurveFitSupport
{
    /// <summary>
    /// Shared slots the out-of-range editor reads: the session used when the evaluation context has
    /// no session manager (unset), the fit parameters when there is no transform context (none),
    /// the culture the coefficients are written with (unset: the invariant culture) and the empty
    /// limit text.
    /// </summary>
    internal sealed class DialogSessionHolder
    {
        internal static IDialogSession Session;
    }

    internal sealed class StringArrayHolder
    {
        internal static string[] Parts = new string[0];
    }

    internal sealed class CultureHolder
    {
        internal static CultureInfo Culture;
    }

    internal sealed class EmptyTextHolder
    {
        internal static readonly string EmptyText = string.Empty;
    }
}
