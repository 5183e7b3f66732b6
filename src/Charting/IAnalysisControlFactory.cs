/*
 * Contract for building an AnalysisControl from a calculation logger and an id.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.CalculationLogging;

namespace Charting
{
    internal interface IAnalysisControlFactory
    {
        AnalysisControl CreateAnalysisControl(ICalculationLoggerBase logger, string id);
    }
}
