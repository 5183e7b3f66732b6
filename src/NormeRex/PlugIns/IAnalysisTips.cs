/*
 * Defines the kinds of tip an analysis can raise, from warnings to critical, and the tip contract
 * that pairs a kind with a message and a link.
 */
using System;

namespace NormeRex.PlugIns
{
    [Obsolete("Used in legacy Analysis Plugins")]
    public enum TipType
    {
        None = 0,
        Warning = 1,
        Error = 2,
        Advert = 3,
        Success = 4,
        Notice = 5,
        AdviceFailure = 6,
        Critical = 7
    }
}

namespace NormeRex.PlugIns.Interfaces
{
    public interface IAnalysisTip
    {
        TipType Type { get; set; }
        string Message { get; set; }
        string Link { get; set; }
    }
}
