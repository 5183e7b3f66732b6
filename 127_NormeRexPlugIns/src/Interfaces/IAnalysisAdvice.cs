using System.Collections.Generic;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IAnalysisAdvice
    {
        List<IAnalysisTip> Advice { get; set; }
        /// <summary>
        /// Settable independently of Advice; nothing here ties it to the list's contents.
        /// </summary>
        bool AnyAdvice { get; set; }
    }
}
