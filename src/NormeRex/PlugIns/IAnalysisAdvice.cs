/*
 * Exposes a settable list of analysis tips plus a separately settable any-advice flag.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns
{
    public interface IAnalysisAdvice
    {
        List<IAnalysisTip> Advice { get; set; }
        bool AnyAdvice { get; set; }
    }
}
