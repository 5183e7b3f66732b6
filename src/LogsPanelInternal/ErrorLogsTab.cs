/*
 * Tab that shows only error-level entries: its constructor fixes FilterLogLevel to Error, and it
 * formats the filtered Content as text.
 */
using NormeRex.PlugIns;
using Xml = NormeRex.Data.Xml;

namespace LogsPanelInternal
{
  internal class ErrorLogsTab : CalculationLogsTabBase
  {
    public ErrorLogsTab(IDependencyContainer container) : base(container)
    {
      FilterLogLevel = Xml.CalculationLogLevel.Error;
    }

    public override string Header => LogHeaders.ErrorLogHeader;

    protected override string GetLogsText()
    {
      return CalculationLogsFormatter.Format(Content);
    }
  }
}
