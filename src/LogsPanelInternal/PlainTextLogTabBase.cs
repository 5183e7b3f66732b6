/*
 * Tab for string log content: SetPlainTextLogs stores the log source and rebuilds Content from it.
 * Export writes Content exactly as shown.
 */
using GalaSoft.MvvmLight;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Packages;

namespace LogsPanelInternal
{
  internal abstract class PlainTextLogTabBase : LogViewModelBase<string>
  {
    private IPlainTextLogs _plainTextLogs;
    
    protected PlainTextLogTabBase(IDependencyContainer container) : base(container) { }
    
    protected IPlainTextLogs PlainTextLogs
    {
      get => _plainTextLogs;
      private set => _plainTextLogs = value;
    }

    /// <summary>
    /// Content stays null until this runs, because CreateContent is only called here.
    /// </summary>
    public void SetPlainTextLogs(IPlainTextLogs logs)
    {
      PlainTextLogs = logs;
      Content       = CreateContent();
    }

    protected override string GetLogsText() => Content;
  }
}
