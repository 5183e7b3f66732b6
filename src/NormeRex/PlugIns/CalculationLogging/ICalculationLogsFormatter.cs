/*
 * Contract that turns a set of calculation logs into one string.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.CalculationLogging
{
    public interface ICalculationLogsFormatter
    {
        string Format(CalculationLogs calculationLogs); 
    }
}
