/*
 * Contract that decides, from an input value and its PredictResult, whether the value is flagged,
 * and returns a label through an out parameter.
 */
using NormeRex.CurveFits.Data;
using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.Analysis.Transforms
{
    public interface ICustomFlagLabelsEvaluator
    {
        // ReSharper disable once UnusedMember.Global
        bool IsFlagged(double inputValue, PredictResult calculatedResult, ICalculationLoggerBase logger, out string label);
    }
}
