using NormeRex.PlugIns;

namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    /// <summary>
    /// The runtime parameters needed for AnalysisAutomation.
    /// </summary>
    class AnalysisAutomationParameters : IAnalysisAutomationParameters
    {
        /// <summary>
        /// An absolute or relative path where calculation logs are
        /// written.
        /// </summary>
        public string CalculationLogSavePath { get; set; }

        /// <summary>
        /// An absolute or relative path where error logs are
        /// written.
        /// </summary>
        public string ErrorLogSavePath { get; set; }
    }
}
