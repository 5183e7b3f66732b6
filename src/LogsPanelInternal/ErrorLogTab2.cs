/*
 * Plain-text tab that shows the error log text from the log source set on its base class, reading
 * null as empty.
 */
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace LogsPanelInternal
{
  internal class ErrorLogTab2 : PlainTextLogTabBase
  {
    public ErrorLogTab2(IDependencyContainer container) : base(container) { }

    public override string Header => LogHeaders.ErrorLogHeader;

    protected override string CreateContent()
    {
      return PlainTextLogs.ErrorLogs ?? string.Empty;
    }
  }
}
