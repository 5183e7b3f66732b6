/*
 * Calculation logs held as a structured CalculationLogs object instead of text.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Packages
{
    public interface IXmlLogs: ICalculationLogs
    {
        CalculationLogs Logs { get; }
    }
}
