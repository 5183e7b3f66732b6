/*
 * Plain-text tab that shows the calculation log text from the log source set on its base class.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace LogsPanelInternal
{
  internal class CalculationLogTab : PlainTextLogTabBase
  {
    public CalculationLogTab(IDependencyContainer container) : base(container) { }

    public override string Header => LogHeaders.CalculationLogHeader;

    protected override string CreateContent()
    {
      // A null calculation log becomes an empty string, so this method never returns null.
      return PlainTextLogs.CalculationLogs ?? string.Empty;
    }
  }
}
