/*
 * Backs a diagnostic-logging panel: it reads the current logger options once at construction, then
 * exposes an on/off switch and a choice between two levels, writing any change back through
 * Configure. At load the fields are set directly, so reading the options never triggers a
 * Configure call. Two commands let the user zip the logs and reveal the archive in Explorer, or
 * delete all log files and get a confirmation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using App.PackageSignatures;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Explorer.ViewModels;

public class DiagnosticLogsViewModel : ViewModelBase
{
  private readonly ILoggerConfiguration _loggerConfiguration;
  private readonly IMessageBoxManager _messageBoxManager;
  private readonly ILog _log;
  private readonly ObservableCollection<LogLevelViewModel> _logLevels;
  private LogLevelViewModel _selectedLogLevel;
  private bool _shouldCollectLogs;
  private readonly RelayCommand _zipLogsCommand;
  private readonly RelayCommand _deleteLogsCommand;

  public DiagnosticLogsViewModel(IDependencyContainer container)
  {
    if (container == null)
      throw new ArgumentNullException(nameof (container));
    this._loggerConfiguration = container.Resolve<ILoggerConfiguration>();
    this._messageBoxManager = container.Resolve<IMessageBoxManager>();
    this._log = container.Resolve<ILog>();
    this._logLevels = new ObservableCollection<LogLevelViewModel>()
    {
      new LogLevelViewModel(NormeRex.PlugIns.Logging.LogLevel.Detailed, "Detailed"),
      new LogLevelViewModel(NormeRex.PlugIns.Logging.LogLevel.Verbose, "Verbose")
    };
    // Detailed is the default selection, which stays in place when logging is off at load.
    this._selectedLogLevel = this._logLevels.FirstOrDefault<LogLevelViewModel>();
    this._zipLogsCommand = new RelayCommand(new Action(this.OnZipLogs), false);
    this._deleteLogsCommand = new RelayCommand(new Action(this.OnDeleteLogs), false);
    this.LoadCurrentOptions();
  }

  private ILoggerConfiguration LoggerConfiguration => this._loggerConfiguration;

  private IMessageBoxManager MessageBoxManager => this._messageBoxManager;

  private ILog Log => this._log;

  public IEnumerable<LogLevelViewModel> LogLevels => this._logLevels;

  public LogLevelViewModel SelectedLogLevel
  {
    get => this._selectedLogLevel;
    // Raising both property notifications keeps a control bound by index in step with one bound by
    // item; every real change is applied to the logger at once.
    private set
    {
      if (this._selectedLogLevel == value)
        return;
      this._selectedLogLevel = value;
      this.RaisePropertyChanged<LogLevelViewModel>(() => this.SelectedLogLevel);
      this.RaisePropertyChanged<int>(() => this.SelectedLogLevelIndex);
      this.ApplyLoggerOptions();
    }
  }

  public int SelectedLogLevelIndex
  {
    get => this._logLevels.IndexOf(this.SelectedLogLevel);
    set
    {
      // Out-of-range values, such as -1 when a list control clears its selection, are ignored and
      // the previous level stays.
      if (value <= -1 || value >= this._logLevels.Count)
        return;
      this.SelectedLogLevel = this._logLevels[value];
    }
  }

  public bool ShouldCollectLogs
  {
    get => this._shouldCollectLogs;
    set
    {
      if (this._shouldCollectLogs == value)
        return;
      this._shouldCollectLogs = value;
      this.RaisePropertyChanged(nameof (ShouldCollectLogs));
      this.ApplyLoggerOptions();
    }
  }

  public RelayCommand ZipLogsCommand => this._zipLogsCommand;

  public RelayCommand DeleteLogsCommand => this._deleteLogsCommand;

  private void LoadCurrentOptions()
  {
    LoggerOptions current = this.LoggerConfiguration.GetCurrent();
    // With logging off, the switch is cleared but the selected level keeps its default, so turning
    // logging back on uses Detailed.
    if (current.Level == NormeRex.PlugIns.Logging.LogLevel.None)
    {
      this._shouldCollectLogs = false;
    }
    else
    {
      // A saved level not in the list, for example one set elsewhere, falls back to the first
      // entry.
      LogLevelViewModel logLevelViewModel = this._logLevels.FirstOrDefault<LogLevelViewModel>(level => level.Level == current.Level) ?? this._logLevels.FirstOrDefault<LogLevelViewModel>();
      this._selectedLogLevel = logLevelViewModel;
      this._shouldCollectLogs = true;
    }
  }

  private void OnZipLogs()
  {
    string filePath = this.LoggerConfiguration.ZipLogs();
    this.ShowFileInExplorer(filePath);
  }

  private void ShowFileInExplorer(string filePath)
  {
    try
    {
      // The "/select," argument opens the containing folder with the file highlighted.
      Process.Start("explorer.exe", "/select, " + filePath);
    }
    catch (Exception ex)
    {
      // A failure only goes to the debug log; the user sees no error.
      this.Log.Debug("Failed to launch explorer.exe to show the file " + filePath + ".", ex);
    }
  }

  private void OnDeleteLogs()
  {
    this.LoggerConfiguration.DeleteLogs();
    // The message is shown only after DeleteLogs returns; if it throws, no message appears.
    this.MessageBoxManager.Show("All log files were deleted.", "Logs Deleted", MessageBoxButton.OK, MessageBoxImage.Asterisk, null, ActionArrayHolder.Value);
  }

  private void ApplyLoggerOptions()
  {
    // Off always maps to None; on maps to the selected level, e.g. on with index 1 gives Verbose,
    // and a null selection also gives None.
    LoggerOptions configuration = new LoggerOptions(!this.ShouldCollectLogs ? NormeRex.PlugIns.Logging.LogLevel.None : this.SelectedLogLevel?.Level ?? NormeRex.PlugIns.Logging.LogLevel.None);
    this.LoggerConfiguration.Configure(configuration);
  }
}
