/*
 * Presents an ICalculationLogger as both IXmlLogs and ICalculationLogs by exporting the logger's
 * logs whenever Logs is read.
 */
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Packages;
using NormeRex.Data.Xml;

namespace LogsPanelInternal
{
  internal class XmlLogsAdapter : IXmlLogs, ICalculationLogs
  {
    private readonly ICalculationLogger _calculationLogger;

    public XmlLogsAdapter(ICalculationLogger calculationLogger)
    {
      _calculationLogger = calculationLogger;
    }

    private ICalculationLogger CalculationLogger => _calculationLogger;

    #region IXmlLogs & ICalculationLogs

    /// <summary>
    /// Nothing is cached; each read calls Export again and returns what the logger gives at that
    /// moment.
    /// </summary>
    public CalculationLogs Logs => CalculationLogger.Export();

    #endregion
  }
}
