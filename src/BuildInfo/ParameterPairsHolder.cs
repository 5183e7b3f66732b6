using System;
using System.Collections.Generic;

namespace BuildInfo
{
    /// <summary>
    /// Shared slot for the extra (name, value) variables a custom fit expression may name besides x;
    /// while it is unset (null) the syntax check allows none.
    /// </summary>
    internal sealed class ParameterPairsHolder
    {
        internal static List<Tuple<string, string>> ParameterPairs;
    }
}
