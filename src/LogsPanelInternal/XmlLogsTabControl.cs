/*
 * Tab pair for an existing XML log source, which the constructor loads into both the calculation
 * and error tabs.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace LogsPanelInternal
{
  internal class XmlLogsTabControl : LogTabControlBase<CalculationLogsTab, ErrorLogsTab>
  {
    public XmlLogsTabControl(IDependencyContainer container, IXmlLogs xmlLogs) : base(container)
    {
      CalcLogTab.LoadXmlLogs(xmlLogs);
      ErrorLogTab.LoadXmlLogs(xmlLogs);
    }
  }
}
