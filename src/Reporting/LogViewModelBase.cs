using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex;
using NormeRex.Data.Xml;
using NormeRex.Common;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Common;
using NormeRex.Security.Common.Export;
using NormeRex.Security.Common.UI;
using NormeRex.Security.Common.UI.ViewModels;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Logs;
using NormeRex.Security.Logs.UI.ViewModels;

namespace Reporting
{
  /// <summary>
  /// ViewModel for a Log console.
  /// </summary>
  /// <typeparam name="TViewModel">Type of ViewModel.</typeparam>
  /// <typeparam name="TLog">Type of the exportable log.</typeparam>
  internal abstract class LogViewModelBase<TViewModel, TLog> : ViewModelBase, ISessionHandler
    where TViewModel : OperationViewModelBase
    where TLog : IHasLogRecords
  {
    #region Private Members

    /// <summary>
    /// Builder for documents to print.
    /// </summary>
    private readonly ReportTableBuilder<TViewModel> mPrintTableBuilder;

    private readonly IDependencyContainer mContainer;
    private readonly IUserManagement mUserManagement;
    private readonly IProtectedFolder mProtectedFolder;
    private readonly ILogsConsoleConfiguration mConfiguration;

    private readonly ILog mLog;

    private bool mIsLoading;

    /// <summary>
    /// Event that is raised to provide status updates.
    /// </summary>
    public event EventHandler<string> StatusChanged;

    private readonly string mTitle;

    /// <summary>
    /// Operations that have been loaded.
    /// </summary>
    private List<TViewModel> mOperations = new List<TViewModel>();

    /// <summary>
    /// Contains operations used by wpf.
    /// </summary>
    private readonly ObservableCollection<TViewModel> mBindableOperations = new ObservableCollection<TViewModel>();

    /// <summary>
    /// Security log of the console configuration.
    /// </summary>
    private ISecurityLog Log => mConfiguration.Log;

    #endregion Private Members

    #region Constructor

    /// <summary>
    /// Initializes state for this ViewModel.
    /// </summary>
    /// <param name="container">The plug-in author's implementation of a dependency injection container</param>
    protected LogViewModelBase(IDependencyContainer container)
    {
      // Validate

      IDependencyContainer theContainer = container;
      if (container == null) throw new ArgumentNullException(nameof(container));

      // Copy dependencies

      mContainer = theContainer;

      mUserManagement = container.Resolve<IUserManagement>();
      mConfiguration = container.Resolve<ILogsConsoleConfiguration>();
      mProtectedFolder = container.Resolve<IProtectedFolder>();
      mLog = container.Resolve<ILog>();

      // Initialize model

      mTitle = ModelExtensions.GetUserFriendlyNameFromEnumValue(LogConsoleType);

      FilterOptions = container.Resolve<FilterOptionsViewModel<TViewModel>>();
      // Uses UTC, so the default range covers the last seven days of UTC time, ending now.
      FilterOptions.EndDate = DateTime.UtcNow;
      // Derived from EndDate. For an end of 10 March this gives a start of 3 March.
      FilterOptions.StartDate = FilterOptions.EndDate.AddDays(-7);
      FilterOptions.IsDateRangeFilterActive = true;
      FilterOptions.ContentGroupName = FilterContentGroupName;

      // Create commands

      RefreshCommand = new RelayCommand(Refresh, false);
      ExportCommand = new RelayCommand(Export, false);
      PrintCommand = new RelayCommand(Print, false);

      //create builder for print
      mPrintTableBuilder = CreateItemCollection();
    }

    #endregion Constructor

    #region Protected Members

    /// <summary>
    /// Type of log operations being viewed.
    /// </summary>
    protected abstract LogConsoleType LogConsoleType { get; }

    /// <summary>
    /// Content group being filtered.
    /// </summary>
    protected abstract string FilterContentGroupName { get; }

    /// <summary>
    /// Creates the table builder.
    /// </summary>
    protected abstract ReportTableBuilder<TViewModel> CreateItemCollection();

    /// <summary>
    /// Gets the security log.
    /// </summary>
    protected abstract Task<TLog> GetSecurityLogAsync();

    /// <summary>
    /// Gets the view models representing log records have were loaded.
    /// </summary>
    protected abstract IEnumerable<TViewModel> GetOperationItems();

    /// <summary>
    /// Gets the log.
    /// </summary>
    protected abstract TLog BuildLoginLog(bool isFiltered);

    /// <summary>
    /// Raise status update event;
    /// </summary>
    /// <param name="message">Message to status</param>
    protected virtual void RaiseStatusUpdate(string message)
    {
      // Copied to a local first so a handler removed on another thread cannot make the invoke see
      // null.
      var statusUpdateEventHandler = StatusChanged;

      statusUpdateEventHandler?.Invoke(this, message);
    }

    /// <summary>
    /// Reads the security log in a background thread.
    /// </summary>
    /// <typeparam name="T">Type of the log.</typeparam>
    protected Task<T> LoadSecurityLogAsync<T>()
      where T : class, IHasLogRecords, new()
    {
      // Reading and deserializing the file runs on a pool thread so the UI stays responsive.
      return Task.Run(new Func<T>(ReadSecurityLog<T>));
    }

    #endregion Protected Members

    #region ISessionHandler Members

    /// <summary>
    /// Title of the console.
    /// </summary>
    public string Title => mTitle;

    /// <summary>
    /// Gets the operations so WPF can bind to it.
    /// </summary>
    public IEnumerable<TViewModel> Operations => mBindableOperations;

    /// <summary>
    /// View model for filtering.
    /// </summary>
    public FilterOptionsViewModel<TViewModel> FilterOptions { get; }

    /// <summary>
    /// Signals whether this view should block interaction with other controls.
    /// </summary>
    public bool IsLoading
    {
      get => mIsLoading;
      set
      {
        // Raises PropertyChanged only when the value actually changes, so repeated sets do not
        // notify the view again.
        if (mIsLoading == value) return;

        mIsLoading = value;
        RaisePropertyChanged("IsLoading");

        Task.Delay(50);
      }
    }

    /// <summary>
    /// Loads the log and shows the filtered operations.
    /// </summary>
    public async Task StartAsync()
    {
      try
      {
        IsLoading = true;

        // Load operations

        await LoadOperationsAsync();

        // StopAsync binds the filtered view. It must run after LoadOperationsAsync, because the
        // filter works on the records loaded there.
        await StopAsync();
      }
      finally
      {
        // StopAsync and LoadLog both set IsLoading, so it is cleared again here whatever the
        // outcome.
        IsLoading = false;
      }
    }

    /// <summary>
    /// Shows the filtered operations.
    /// </summary>
    public async Task StopAsync()
    {
      IsLoading = true;

      // LoadLog clears and refills the bound collection, so it runs on the dispatcher thread that
      // owns the view.
      await Application.Current.Dispatcher.InvokeAsync(LoadLog);
    }

    /// <summary>
    /// Validates the filter options.
    /// </summary>
    /// <returns>Result of the filter options validation.</returns>
    public string GetStatus()
    {
      return FilterOptions.Validate();
    }

    #endregion ISessionHandler Members

    #region Commands

    /// <summary>
    /// Command for refreshing the log.
    /// </summary>
    public RelayCommand RefreshCommand { get; }

    /// <summary>
    /// Command for exporting the log.
    /// </summary>
    public RelayCommand ExportCommand { get; }

    /// <summary>
    /// Command for printing the log.
    /// </summary>
    public RelayCommand PrintCommand { get; }

    /// <summary>
    /// Command for applying the filter.
    /// </summary>
    public RelayCommand ApplyFilterCommand { get; }

    /// <summary>
    /// Updates the view.
    /// </summary>
    private async void Refresh()
    {
      await StartAsync();
    }

    /// <summary>
    /// Exports the log.
    /// </summary>
    private void Export()
    {
      ExportOptionsWindow exportOptionsWindow = mContainer.Resolve<ExportOptionsWindow>();

      exportOptionsWindow.ViewModel.Initialize(FilterOptions.HasActiveConstraints, Title, ExportLog);

      var startedExport = exportOptionsWindow.ShowDialog();
    }

    /// <summary>
    /// Exports the log to a file.
    /// </summary>
    private void ExportLog(bool filtered, string filePath, ExportFormatType filterIndex)
    {
      try
      {
        bool logExported;

        // Every format other than Csv is written as XML.
        if (filterIndex == ExportFormatType.Csv)
          logExported = ExportCsv(filtered, filePath);
        else
          logExported = ExportXml(filtered, filePath);

        // False means nothing was written, so no audit entry is added and an error is shown
        // instead.
        if (logExported)
        {
          mLog.Debug("Log was exported successfully.", null);
          // Only successful exports are recorded in the audit trail, with the format and the
          // target path.
          mConfiguration.AddAuditEntry("Security Logs Export", $"{Title} log was exported as {filterIndex} to {filePath}.");
          MessageBox.Show("Log was exported successfully.", "Success");
        }
        else
        {
          mLog.Error("There is no data to export. The file was not created.", null);
          MessageBox.Show("There is no data to export. The file was not created.", "Error");
        }
      }
      catch (Exception ex)
      {
        // Failures are logged and shown to the user, and the exception is not rethrown, so the
        // dialog callback always returns normally.
        string message = $"Log was not exported due to the following error:\n{ex.Message}";

        mLog.Error(message, ex);
        MessageBox.Show(message, "Error");
      }
    }

    /// <summary>
    /// Exports the log as a CSV.
    /// </summary>
    private bool ExportCsv(bool isFiltered, string filePath)
    {
      // Audit consoles serialize PlainDataRecord rows and all other consoles serialize
      // ResultRecord rows.
      if (LogConsoleType == LogConsoleType.AuditTrail)
        return ExportCsv<PlainDataRecord>(isFiltered, filePath);

      return ExportCsv<ResultRecord>(isFiltered, filePath);
    }

    /// <summary>
    /// Exports the log as a CSV.
    /// </summary>
    private bool ExportCsv<TRow>(bool isFiltered, string filePath)
      where TRow : AuditRecordBase, new()
    {
      List<TViewModel> operations = isFiltered ? mOperations : mBindableOperations.ToList();
      var rows = operations?.Select(operation => operation.GetDetails()).ToList();
      // An empty or null set of rows returns false before any file is written.
      if (rows == null || !rows.Any()) return false;

      // Details of any other record type are dropped by OfType, so only TRow rows reach the CSV.
      string csvText = CsvSerializer<TRow>.SerializeAsCsv(rows.OfType<TRow>().ToArray());

      mProtectedFolder.WriteText(filePath, csvText);
      return true;
    }

    /// <summary>
    /// Exports the log as XML.
    /// </summary>
    private bool ExportXml(bool isFiltered, string filePath)
    {
      IEnumerable<ILogRecord> logOperations = SecurityLog.LogOperations;

      // The check is made on the whole loaded log, not on the filtered view. An empty log writes
      // no file.
      if (logOperations == null || !logOperations.Any()) return false;

      TLog log = BuildLoginLog(isFiltered);

      mProtectedFolder.Serialize(filePath, log);
      return true;
    }

    /// <summary>
    /// Prints the security log.
    /// </summary>
    private void Print()
    {
      PrintDialog printDialog = new PrintDialog { UserPageRangeEnabled = false };

      // Nothing is printed or audited unless the user confirms the dialog.
      if (printDialog.ShowDialog() != true)
        return;

      // Prints the operations currently bound to the view, so only filtered records are printed.
      printDialog.PrintDocument(mPrintTableBuilder.CreatePaginator(Operations), Title);
      mConfiguration.AddAuditEntry("Security Logs Print", ModelExtensions.EnumToSentenceString(LogConsoleType) + " log was printed.");
    }

    #endregion Commands

    #region Loading Logic

    #region Overridden to Implement Console Specific Logic

    /// <summary>
    /// Security log being managed.
    /// </summary>
    protected TLog SecurityLog { get; set; }

    #endregion Overridden to Implement Console Specific Logic

    #region Private Members

    /// <summary>
    /// Loads the security log and its operations.
    /// </summary>
    private async Task LoadOperationsAsync()
    {
      try
      {
        // Cleared first so records from an earlier load never remain beside the new ones,
        // including when the load fails.
        mOperations.Clear();

        SecurityLog = await GetSecurityLogAsync();
        mOperations.AddRange(GetOperationItems());

        // The filter options are rebuilt from the loaded records, so filtering reflects this load.
        await FilterOptions.Initialize(mOperations);
      }
      catch (InconsistentLogConfigurationException)
      {
        // A corrupted log is only reported through StatusChanged, and loading continues with
        // whatever was read before the error.
        RaiseStatusUpdate("The " + Title.ToLower() + " has been corrupted and contains invalid data. Please contact support@vendor.example for assistance.");
      }
      catch (Exception ex)
      {
        mLog.Error("Failed to export log as XML.", ex);

        RaiseStatusUpdate("Unable to get XML logs. Please contact support@vendor.example for assistance.");
      }
    }

    /// <summary>
    /// Reads the security log and marks records of users who have been renamed since.
    /// </summary>
    /// <typeparam name="T">Type of the log.</typeparam>
    private T ReadSecurityLog<T>()
      where T : class, IHasLogRecords, new()
    {
      // The log is exported to a temporary file and read back from it. The finally block deletes
      // the file on success and on failure.
      string tempFilePath = Path.GetTempFileName();

      try
      {
        Log.ExportLogAsXml(tempFilePath);

        // A missing or unreadable log file yields an empty log rather than null, so callers never
        // receive null.
        T log = mProtectedFolder.Deserialize<T>(tempFilePath, false) ?? new T();

        if (log.LogOperations == null || !log.LogOperations.Any()) return log;

        // Caches each user's current name by id, so user management is queried once per distinct
        // id however many records share it. A null entry stands for a user with no settings and is
        // cached too.
        Dictionary<string, string> currentUserNames = new Dictionary<string, string>();

        foreach (ILogRecord record in log.LogOperations.Where(r => !string.IsNullOrEmpty(r.UserId)))
        {
          if (!currentUserNames.ContainsKey(record.UserId))
          {
            IUserSettings userSettings = mUserManagement.GetUserSettings(record.UserId);
            currentUserNames.Add(record.UserId, userSettings?.UserName);
          }

          string currentUserName = currentUserNames[record.UserId];

          // Records are marked only when a current name exists and differs from the recorded one,
          // ignoring case. A record for "jdoe" whose user is now "JDoe" is left unchanged.
          if (!Str.E(currentUserName) && !Str.Cmpi(record.UserName, currentUserName))
            record.UserName = FormatRenamedUserName(record.UserName, currentUserName);
        }

        return log;
      }
      catch (Exception ex)
      {
        mLog.Error("Failed to export log as XML.", ex);
        // Rethrown after logging so that LoadOperationsAsync can report the failure in the status
        // message.
        throw;
      }
      finally
      {
        File.Delete(tempFilePath);
      }
    }

    /// <summary>
    /// Formats the user name of a record together with the user's current name.
    /// </summary>
    private static string FormatRenamedUserName(string userName, string currentUserName)
    {
      // For example, "alice" and "alice.smith" give "alice (now alice.smith)".
      return userName + " (now " + currentUserName + ")";
    }

    /// <summary>
    /// Loads log records.
    /// </summary>
    private void LoadLog()
    {
      try
      {
        IsLoading = true;

        // Bind

        mBindableOperations.Clear();

        // Materialized before binding so the filter is evaluated once.
        TViewModel[] filteredOperations = FilterOptions.GetFilteredCollection().ToArray();
        mBindableOperations.AddRange(filteredOperations);
      }
      finally
      {
        IsLoading = false;
      }
    }

    #endregion Private Members

    #endregion Loading Logic
  }
}
