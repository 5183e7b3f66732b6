/*
 * Chooses which log view the panel shows and swaps it when the source changes. At construction,
 * and whenever the assay's results version changes, it builds a view from the stored logs of the
 * current version. When a calculation starts, it builds a live view from the running logger
 * instead. Each swap disposes the previous view after the new one is set and raises a change
 * notification for CurrentViewModel. Dispose disposes the current view and detaches both event
 * handlers.
 */
using LogsPanelInternal;
using NormeRex.Desktop.Controls.TabControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Packages;
using GalaSoft.MvvmLight;
using System;

namespace NormeRex.Desktop.Controls.LogsPanel
{
  public class AnalysisLogsPanelViewModel : ViewModelBase, IDisposable
  {
    private readonly IDependencyContainer container;
    private readonly IAssayContent assayContent;
    private readonly ICalculationLogService calculationLogService;

    public AnalysisLogsPanelViewModel(IDependencyContainer container)
    {
      this.container = container ?? throw new ArgumentNullException(nameof(container));
      assayContent = Container.Resolve<IAssayContent>();
      calculationLogService = Container.Resolve<ICalculationLogService>();

      assayContent.ResultsVersionChanged += AssayContent_ResultsVersionChanged;
      CalculationLogService.Started += CalculationLogService_Started;

      Update();
    }

    private IDependencyContainer Container => container;

    private IAssayContent AssayContent => assayContent;

    private ICalculationLogService CalculationLogService => calculationLogService;

    public ITabControlViewModel CurrentViewModel { get; private set; }

    /// <summary>
    /// This only has an effect while a live calculation view is shown; with any other view, or
    /// none, the call does nothing.
    /// </summary>
    public void ShowErrorLogs() => (CurrentViewModel as XmlCalculationLogsTabControl)?.SelectErrorLogTab();

    private void AssayContent_ResultsVersionChanged() => Update();

    private void CalculationLogService_Started(ICalculationLogger logger) => Update(logger);

    private void Update()
    {
      var version = AssayContent.CurrentResultsVersion;
      // With no current results version the logs are null, which GetViewModel turns into a null
      // view.
      var xmlLog = version == null ? null : version.GetCalculationLogs();
      var logsMainTabViewModel = GetViewModel(xmlLog);

      SetCurrentValue(logsMainTabViewModel);
    }

    private void Update(ICalculationLogger logger)
    {
      var mainViewModel = GetViewModel(logger);
      SetCurrentValue(mainViewModel);
    }

    private void SetCurrentValue(ITabControlViewModel model)
    {
      // The old view is captured first and disposed only after CurrentViewModel points to the new
      // one, so the property never refers to a view that has already been disposed.
      var tempModel = CurrentViewModel as IDisposable;
      CurrentViewModel = model;

      tempModel?.Dispose();
      RaisePropertyChanged(nameof(CurrentViewModel));
    }

    /// <summary>
    /// Stored XML logs are checked before plain text. Any other kind, and null, gives a null view,
    /// which leaves the panel empty.
    /// </summary>
    private ITabControlViewModel GetViewModel(ICalculationLogs calculationLogs)
    {
      var xmlLogs = calculationLogs as IXmlLogs;

      if (xmlLogs != null)
      {
        return new XmlLogsTabControl(Container, xmlLogs);
      }
      else
      {
        var plainTextLogs = calculationLogs as IPlainTextLogs;

        return plainTextLogs != null ?
          new PlainTextLogsTabControl(Container, plainTextLogs) :
          null;
      }
    }

    private ITabControlViewModel GetViewModel(ICalculationLogger logger)
    {
      return new XmlCalculationLogsTabControl(Container, logger);
    }

    public void Dispose()
    {
      (CurrentViewModel as IDisposable)?.Dispose();

      AssayContent.ResultsVersionChanged -= AssayContent_ResultsVersionChanged;
      CalculationLogService.Started -= CalculationLogService_Started;
    }
  }
}
