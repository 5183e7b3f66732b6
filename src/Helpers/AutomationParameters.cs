/*
 * Holds two log save paths as plain settable properties for automated analysis runs.
 */
namespace Helpers
{
    using NormeRex.PlugIns;

    internal class AutomationParameters : IAnalysisAutomationParameters
    {
        public string CalculationLogSavePath { get; set; }
        public string ErrorLogSavePath { get; set; }
    }
}
