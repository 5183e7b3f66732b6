/*
 * An ordered list of key formatters, with one marked as the default.
 */
using System.Collections.Generic;

namespace NormeRex.Macro
{
    public interface IMacroKeyStyle : IReadOnlyList<IMacroKeyFormatter>
    {
        IMacroKeyFormatter Default { get; }
    }
}
