/*
 * Contract that takes calculation logs and a maximum level and returns calculation logs.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.CalculationLogging
{
    public interface ICalculationLogsFilter
    {
        CalculationLogs Filter(CalculationLogs logs, CalculationLogLevel maxLevel);
    }
}
