/*
 * Tab pair for plain-text logs; the constructor hands the same log source to both tabs, which
 * builds their text straight away.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace LogsPanelInternal
{
  internal class PlainTextLogsTabControl : LogTabControlBase<CalculationLogTab, ErrorLogTab2>
  {
    public PlainTextLogsTabControl(IDependencyContainer container, IPlainTextLogs plainTextLogs) : base(container)
    {
      CalcLogTab.SetPlainTextLogs(plainTextLogs);
      ErrorLogTab.SetPlainTextLogs(plainTextLogs);
    }
  }
}
