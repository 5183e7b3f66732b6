/*
 * Base for a log tab that holds Content of type T with change notification, a timestamp toggle and
 * an export command. Export asks for a .txt path starting in the Personal folder and suggests
 * "Header - package name" as the name. It then writes the subclass's GetLogsText to that path and
 * shows a success or error notification. Services are resolved from the container on each access
 * rather than stored.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Desktop.Controls.TabControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using System;

namespace LogsPanelInternal
{
  internal abstract class LogViewModelBase<T> : ViewModelBase, ITabViewModel<T>
  {
    /// <summary>
    /// Filter string in the file dialog format that offers only .txt files.
    /// </summary>
    private const string FileDialogFilter = "(*.txt)|*.txt";
    private const string SaveTitle      = "Save";

    private readonly IDependencyContainer _container;
    private          T                    _content;
    private          bool                 _isTimestampsEnabled;
    private readonly RelayCommand         _exportLogsCommand;

    public abstract string Header { get; }

    protected IDependencyContainer Container => _container;
    /// <summary>
    /// Each of these properties resolves from the container on every access, so nothing is kept
    /// between exports.
    /// </summary>
    private ILog Log => Container.Resolve<ILog>();
    private IAssayContent AssayContent => Container.Resolve<IAssayContent>();
    private IFileDialog FileDialog => Container.Resolve<IFileDialog>();
    private IContentSaver ContentSaver => Container.Resolve<IContentSaver>();
    private INotificationService NotificationService => Container.Resolve<INotificationService>();
    private IMainWindow MainWindow => Container.Resolve<IMainWindow>();

    #region Properties

    public T Content
    {
      get => _content;
      protected set => Set(ref _content, value);
    }

    public bool IsTimestampsEnabled
    {
      get => _isTimestampsEnabled;
      set => Set(ref _isTimestampsEnabled, value);
    }

    public RelayCommand ExportLogsCommand => _exportLogsCommand;

    #endregion

    protected LogViewModelBase(IDependencyContainer container)
    {
      // A null container is rejected here because every service property depends on it.
      _container = container ?? throw new ArgumentNullException(nameof(container));

      // Created without a can-execute check, so export is always enabled.
      _exportLogsCommand = new RelayCommand(ExportLogs);
    }

    private void ExportLogs()
    {
      var initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      var originalPackageName = AssayContent.GetOriginalPackageName();
      // For example, a header of "Calculation Log" and a package named "AssayA" give the
      // suggestion "Calculation Log - AssayA".
      var logsNameSuggestion = Header + " - " + originalPackageName;

      // Something is saved only when the dialog reports true and returns a file name.
      if (FileDialog.TrySaveFile(
        initialDirectory, 
        out var logsFileName,
        MainWindow.Self, 
        FileDialogFilter, 
        SaveTitle, 
        logsNameSuggestion
      ))
      {
        // The suggested name, not the chosen path, is passed on and only appears in the success
        // notification.
        SaveLogs(logsNameSuggestion, logsFileName);
      }
    }

    private void SaveLogs(string logsName, string fileName)
    {
      try
      {
        // An exception from building the text or from writing the file lands in the catch. There
        // it shows an error notification, logs the exception and returns before the success
        // message.
        ContentSaver.Save(GetLogsText(), fileName);
      }
      catch (Exception e)
      {
        NotificationService.Show(
          @"Failed to save logs.",
          Header,
          NotificationType.Error,
          NotificationOptionsHolder.Options
        );

        Log.Error("Failed to save " + Header + ".", e);

        return;
      }

      NotificationService.Show(
        logsName + " saved.",
        Header + " Saved",
        NotificationType.Information,
        NotificationOptionsHolder.Options
      );
    }

    /// <summary>
    /// CreateContent builds the displayed Content, and GetLogsText supplies the text written on
    /// export.
    /// </summary>
    protected abstract T CreateContent();
    protected abstract string GetLogsText();

    /// <summary>
    /// Does nothing by default; tabs that own extra resources override it and call this base first.
    /// </summary>
    public virtual void Dispose() { }
  }
}
