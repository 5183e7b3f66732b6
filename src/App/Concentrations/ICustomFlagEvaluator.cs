using NormeRex.PlugIns.CalculationLogging;

namespace App.Concentrations
{
    /// <summary>
    /// Decides whether a value is flagged
    /// </summary>
    internal interface ICustomFlagEvaluator
    {
        /// <summary>
        /// Returns true when the value is flagged and supplies the evaluation through the out
        /// parameter.
        /// </summary>
        bool IsFlagged(double value, ICalculationLoggerBase logger, out EvaluationResult result);
    }
}
