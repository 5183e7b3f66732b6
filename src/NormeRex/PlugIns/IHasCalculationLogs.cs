using NormeRex.PlugIns.CalculationLogging;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// Defines a property to log calculation logs.
    /// </summary>
    public interface IHasCalculationLogs
    {
        /// <summary>
        /// Gets calculation log service.
        /// </summary>
        /// <returns>Calculation log service.</returns>
        ICalculationLogService GetLogService();
    }
}
