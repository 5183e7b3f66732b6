namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a contract for transform automation settings.
    /// </summary>
    public interface IAnalysisAutomationParameters
    {
        /// <summary>
        /// CalculationLogSavePath
        /// </summary>
        string CalculationLogSavePath { get; }

        /// <summary>
        /// ErrorLogSavePath
        /// </summary>
        string ErrorLogSavePath { get; }
    }
}
