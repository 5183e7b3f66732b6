/*
 * Tab pair for a live calculation logger: it wraps the logger in one XmlLogsAdapter that both XML
 * tabs load, so each tab reads the same logger.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;

namespace LogsPanelInternal
{
  internal class XmlCalculationLogsTabControl : LogTabControlBase<CalculationXmlLogsTab,
    ErrorXmlLogsTab>
  {
    public XmlCalculationLogsTabControl(IDependencyContainer container,
      ICalculationLogger calculationLogger) : base(container)
    {
      var logs = new XmlLogsAdapter(calculationLogger);
      
      CalcLogTab.LoadXmlLogs(logs);
      ErrorLogTab.LoadXmlLogs(logs);
    }
  }
}
