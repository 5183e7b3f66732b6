/*
 * Builds the command line for the analysis application from a set of launch parameters, then
 * starts that application, copies the command line to the clipboard or saves it to a text file.
 * The constructor resolves its services, wires three relay commands and requires non-null
 * parameters. It then registers an assay gateway built from those parameters and adds the
 * validation rules. The CommandLine getter rebuilds the string from the application path and the
 * serialized parameters on every read, so replacing AnalysisLaunchParameters refreshes it through
 * a CommandLine change notification. Validation of CommandLine depends solely on EditorError.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using NormeRex.CommandLine;
using NormeRex.CommandLine.Desktop;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Validation;
using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.Desktop.Analysis.Launcher.ViewModels
{
    public class MainViewModel : DataValidationViewModel
    {
        private readonly string _analysisAppPath;
        private readonly IMainWindow _mainWindow;
        private readonly ISecurityManagerClient _enhancedSecurity;
        private readonly INotificationService _notificationService;
        private readonly IMessageBoxManager _messageBox;
        private readonly AnalysisArgumentsOperations _analysisArgumentsOperations;
        private readonly IFileDialog _fileDialog;
        private readonly ILog _log;
        private string _commandLine = string.Empty;
        private AnalysisLaunchParameters _analysisLaunchParameters;
        private string _editorError;

        private readonly RelayCommand _copyArgumentsToClipboard;
        private readonly RelayCommand _launchProcess;
        private readonly RelayCommand _createCmdFile;

        public MainViewModel(IDependencyContainer container, AnalysisLaunchParameters parameters)
            : base(container)
        {
            _mainWindow = Container.Resolve<IMainWindow>();
            _enhancedSecurity = Container.Resolve<ISecurityManagerClient>();
            _notificationService = Container.Resolve<INotificationService>();
            _messageBox = Container.Resolve<IMessageBoxManager>();
            _analysisArgumentsOperations = container.Resolve<AnalysisArgumentsOperations>();
            _fileDialog = Container.Resolve<IFileDialog>();
            _log = Container.Resolve<ILog>();

            _analysisAppPath = container.Resolve<INormeRexDesktopLocations>().AnalysisAppPath;

            // ReSharper disable ImpureMethodCallOnReadonlyValueField
            _copyArgumentsToClipboard =
            new RelayCommand(CopyArgumentsToClipboardExec);

            // The launch command is enabled only while the parameters name a non-empty assay
            // package file path.
            _launchProcess =
            new RelayCommand(LaunchProcessExec, CanLaunchProcessExec);

            _createCmdFile =
            new RelayCommand(CreateCmdFileExec);
            // ReSharper restore ImpureMethodCallOnReadonlyValueField

            AnalysisLaunchParameters = parameters ?? throw new ArgumentNullException("parameters");

            // Runs after AnalysisLaunchParameters is assigned, because the gateway takes that
            // object. Registering it lets later resolutions of IAssayGateway from this container
            // receive the same instance.
            var gateway = new AnalysisLauncherAssayGateway(
                container.Resolve<IAssayPackageManager>(),
                AnalysisLaunchParameters);

            Container.RegisterInstance<IAssayGateway>(gateway);

            AddValidationRules();
        }

        private IMainWindow MainWindow => _mainWindow;
        private ISecurityManagerClient EnhancedSecurity => _enhancedSecurity;
        private INotificationService PopupNotificationService => _notificationService;
        private IMessageBoxManager MessageBoxManager => _messageBox;
        private AnalysisArgumentsOperations AnalysisArgumentsOperations => _analysisArgumentsOperations;
        private IFileDialog FileDialog => _fileDialog;
        private ILog Log => _log;

        /// <summary>
        /// Reads the cached _commandLine, which the CommandLine getter or setter refreshes, so it
        /// reflects the last read or assignment rather than the current parameters. A null cache
        /// counts as length 0. A 256-character line gives true and 255 gives false.
        /// </summary>
        public bool IsCommandLineStringTooLong => (_commandLine ?? "").Length > 255;

        public string ApplicationPath => _analysisAppPath;

        public AnalysisLaunchParameters AnalysisLaunchParameters
        {
            get { return _analysisLaunchParameters; }
            // Only replacing the whole parameters object passes through here. The extra
            // notification makes bindings re-read CommandLine, whose getter rebuilds the string.
            set { Set(ref _analysisLaunchParameters, value); RaisePropertyChanged("CommandLine"); }
        }

        public string EditorError
        {
            get { return _editorError; }
            set { Set(ref _editorError, value); }
        }

        public string CommandLine
        {
            get
            {
                // Every read overwrites whatever the setter stored with a fresh build, so an
                // assigned value lasts only until the next read.
                _commandLine = BuildCommandLine();
                RaisePropertyChanged("IsCommandLineStringTooLong");
                return _commandLine;
            }
            set
            {
                _commandLine = value;
                RaisePropertyChanged("CommandLine");
                RaisePropertyChanged("IsCommandLineStringTooLong");
            }
        }

        public RelayCommand CopyArgumentsToClipboard => _copyArgumentsToClipboard;

        public RelayCommand LaunchProcessCommand => _launchProcess;

        public RelayCommand CreateCmdFileCommand => _createCmdFile;

        private void CopyArgumentsToClipboardExec()
        {
            Clipboard.Clear();
            // Copies the full command line, including the quoted application path, not just the
            // serialized arguments.
            Clipboard.SetText(CommandLine);
        }

        private void LaunchProcessExec()
        {
            // HasErrors reflects the CommandLine rule, so launching is refused while EditorError
            // holds text, and that text appears in Error.
            if (HasErrors)
            {
                MessageBoxResult res = MessageBoxManager.Show("The command line is not correct, please fix the following errors and try again:\n\n" + Error, "NormeRex Analysis Launcher",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation,
                    MainWindow.Self);

                return;
            }

            // The warning is shown only when explicit authentication, anonymous access and
            // auto-login all hold. Cancel aborts the launch, and OK falls through to start the
            // process.
            if (EnhancedSecurity.ExplicitAuthentication && EnhancedSecurity.IsAnonymousAllowed && AnalysisLaunchParameters.AutoLogin)
            {
                MessageBoxResult res = MessageBoxManager.Show("Auto Log In is intended for performing operation with no user-intervention.\r\nYou will be logged out of the application and all windows will be closed.", "NormeRex Analysis Launcher",
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation,
                    MainWindow.Self);
                if (res == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // The executable path goes separately from the arguments, so it is not quoted here as
            // it is in BuildCommandLine.
            Process.Start(ApplicationPath, BuildArguments());

            // Only the package's file name, without its directory, appears in the notification.
            PopupNotificationService.Show("Launching " + Path.GetFileName(AnalysisLaunchParameters.AssayPackageFilePath) + "...", "Launching Protocol", NotificationType.Information);
        }

        private bool CanLaunchProcessExec()
        {
            return !string.IsNullOrEmpty(AnalysisLaunchParameters.AssayPackageFilePath);
        }

        private void CreateCmdFileExec()
        {
            // Personal resolves to the user's documents folder, which serves as the dialog's
            // starting location.
            string initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string file = null;

            // Protect against users clicking Cancel
            if (!FileDialog.TrySaveFile(initialDirectory, out file, MainWindow.Self, "Txt files|*.txt"))
            {
                return;
            }

            try
            {
                // File.WriteAllText overwrites an existing file, and the text written is the
                // freshly rebuilt command line. Any failure is logged with its exception and
                // reported in an error box instead of propagating.
                File.WriteAllText(file, this.CommandLine);
                PopupNotificationService.Show("Command line parameters file saved to " + file + ".", "NormeRex", NotificationType.Information);
            }
            catch (Exception e)
            {
                string message = "Failed to create a command line parameters file.";
                Log.Error(message, e);
                MessageBoxResult res = MessageBoxManager.Show(message, 
                    "NormeRex Analysis Launcher", 
                    MessageBoxButton.OK, MessageBoxImage.Error,
                    MainWindow.Self);
            }
        }

        private string BuildArguments()
        {
            return AnalysisArgumentsOperations.Serialize(AnalysisLaunchParameters);
        }

        private void AddValidationRules()
        {
            // CommandLine is valid while EditorError is null or empty, and its error message is
            // EditorError itself.
            AddRule(() => this.CommandLine, new IValidationRule[] { new ValidationRule(() =>
                string.IsNullOrEmpty(EditorError), () => EditorError) });
        }

        private string BuildCommandLine()
        {
            // With app path C:\A\run.exe and serialized arguments -p x, this yields "C:\A\run.exe"
            // -p x. The quotes keep a path containing spaces as a single token.
            return "\"" + _analysisAppPath + "\" " + BuildArguments();
        }
    }
}
