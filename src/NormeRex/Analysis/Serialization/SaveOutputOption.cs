/*
 * Bit flags that select which outputs to save; values combine with bitwise OR, and All sets all
 * five flags (0x1F).
 */
using System;

namespace NormeRex.Analysis.Serialization
{
    [Flags]
    public enum SaveOutputOption
    {
        None = 0,
        Report = 0x01,
        Charts = 0x02,
        CalculatedMatrices = 0x04,
        EvaluationResult = 0x08,
        CalculationLog = 0x10,
        All = Report | Charts | CalculatedMatrices | EvaluationResult | CalculationLog
    }
}
