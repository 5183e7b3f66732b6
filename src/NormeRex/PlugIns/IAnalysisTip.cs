/*
 * Describes one analysis tip: its tip type, message text and link string.
 */
using System;

namespace NormeRex.PlugIns
{
    public interface IAnalysisTip
    {
        TipType Type { get; set; }

        string Message { get; set; }
        string Link { get; set; }
    }
}
