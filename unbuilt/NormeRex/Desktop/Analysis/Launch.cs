/*
 * Launches the Analysis desktop application and blocks the caller until the session ends. Run
 * builds a Context, whose Execute checks the license, prepares shared services, normalizes the
 * launch parameters and signs the user in on the calling thread. It then starts a background STA
 * thread and shows the splash as a modal dialog. The background thread loads the package into a
 * data hub, runs command-line imports, and then either shows the main window by marshalling work
 * to the splash dispatcher or calculates and exports directly when no window is requested. The
 * background thread reports the outcome through a TaskCompletionSource that Run waits on, and
 * Run's finally block releases the data hub and other process-wide resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.Common.Desktop.Notifications;
using NormeRex.Common.Desktop.Saam;
using NormeRex.ContextSensitiveHelper;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.ProtocolWizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.Shared.Reporting;
using NormeRex.ImportMethods;
using NormeRex.PlugIns;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data.HelperModels;
using NormeRex.Desktop.Analysis.Views;
using Unity;
using System.Windows.Threading;

namespace NormeRex.Desktop.Analysis
{
    public static partial class Launch
    {
        #region Interface ...
        /// <summary>
        /// Returns false when Execute refuses to start (license or sign-in) or when the launch task
        /// faults. It returns true once the task completes with a result, which also covers
        /// permission refusals that end the launch with a null result.
        /// </summary>
        public static bool Run(object parentWindowHandle, AnalysisLaunchParameters launchParams)
        {
            Logger.Write.Debug("*************************************************************************************************************");
			// The PDF library is initialized before the Context, and with it any window or data
			// hub, is created.
			Patagames.Pdf.Net.PdfCommon.Initialize(@"YOUR_PDF_LICENSE_KEY", null);

            // Declared before the try because the finally block reads launcher.DataHub. The
            // constructor throws ArgumentNullException for null launchParams.
            var launcher = new Context(parentWindowHandle, launchParams);
            try
            {
                // Execute returns only after the splash dialog has closed. By then the background
                // thread has either completed the task or handed it to the main window.
                var result = launcher.Execute();
                if (result == null)
                {
                    return false;
                }

                // Blocks until the task completes: when the main window closes, when no-window
                // processing ends, or when an error is recorded. A fault is rethrown here wrapped
                // in an AggregateException.
                result.Wait();                
            }
            catch (AggregateException ae)
            {
                // The whole aggregate goes to the log, but only its first inner exception is shown
                // to the user.
                Logger.Write.Fatal("Analysis app crashed, here is the detailed information:\n", ae);
                ShowExceptionMsgBox(ae.InnerExceptions.First());
                return false;
            }
            catch (Exception ex)
            {
                // Reached by exceptions thrown directly on the calling thread, for example from
                // the license check, PrepareFundamentals or sign-in inside Execute. These are
                // shown but not logged here.
                ShowExceptionMsgBox(ex);
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early return when Execute yields
                // null.
                XmlExtensions.SchemaProvider.Value.Dispose();
                // DataHub is still null when the launch was refused or loading failed before the
                // hub was created.
                if (launcher.DataHub != null)
                {
                    launcher.DataHub.Dispose();
                }
                FilePathHelper.Instance.Dispose();
                EnhancedSecurity.ReleaseResources();
            }
            return true;
        }

        /// <summary>
        /// Picks the message text by the kind of exception in the chain. A configuration that
        /// became invalid after a tweak merge gets a message naming the tweak file. Known package,
        /// schema, format and state errors show only their own Message. Anything else shows the
        /// full exception text.
        /// </summary>
        private static void ShowExceptionMsgBox(Exception ex)
        {
            if (ex.GetInvalidConfigurationException() != null)
            {
                // Only the tweak file's name, not its directory, is put into the message.
                string tweakFileName = Path.GetFileName(ex.GetProtocolTweakException().TweaksFilePath);
                // No header is passed, so the box uses the "Invalid Configuration" caption.
                ShowExceptionMsgBox(string.Format("After merging the protocol tweak file: {0} the configuration is invalid.\r\n\r\n{1}", tweakFileName, ex.Message));
                return;
            }

            string msgboxHeader = "NormeRex Analysis";

            string msg;
            if (ex.GetAssayProtocolException() != null
                || ex.GetAssayPackageFileNotFoundException() != null
                || ex.GetAssayReferencedFileNotFoundException() != null
                || ex.GetInvalidAssayPackageFormatException() != null
                || ex.GetSchemaValidationException() != null)
            {
                msg = ex.Message;
            }
            else if (ex.GetFormatException() != null || ex.GetAmbiguousStateException() != null)
            {
                msg = ex.Message;
            }
            else
            {
                // Concatenating the exception uses its ToString, so the user sees the type,
                // message, inner exceptions and stack trace.
                msg = "Internal unexpected error occurred:\r\n" + ex;
            }

            ShowExceptionMsgBox(msg, msgboxHeader);
        }

        /// <summary>
        /// A null or empty header falls back to the "Invalid Configuration" caption. The box is
        /// modal with a single OK button.
        /// </summary>
        private static void ShowExceptionMsgBox(string msg, string msgboxHeader = null)
        {
            var message = msg;
            string caption;
            if (string.IsNullOrEmpty(msgboxHeader))
            {
                caption = "Invalid Configuration";
            }
            else
            {
                caption = msgboxHeader;
            }

            var result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Runs on the background thread. It creates the data hub from the package and tweak paths.
        /// For a protocol launched with the save-tweaks flag, it also saves the merged protocol
        /// silently. Failures inside the try are logged and returned through the out parameter with
        /// a null hub rather than thrown, so the caller can fault the launch task itself.
        /// </summary>
        private static AssayProtocolDataHub Initialize(AnalysisLaunchParameters launchParams, SplashWindow splash, out Exception exception)
        {
            Logger.Write.Debug("Launch.Initialize has started.");

            // This check is the one failure that is thrown rather than returned, because it
            // happens before the try.
            if (splash == null)
            {
                throw new ArgumentNullException("splash");
            }

            exception = null;

            try
            {
                string apName = Path.GetFileName(launchParams.AssayPackageFilePath);
                // For example, "Run1.assay-results" gives "assay results".
                string typeString = GetAPTypeString(apName); // assay-protocol | assay-results | assay package

                splash.UpdateStatus(String.Format("Loading {0}...", typeString));
                // This second status replaces the first one immediately, so the splash ends up
                // showing the file name.
                splash.UpdateStatus(String.Format("Loading {0}...", apName));

                Logger.Write.DebugFormat("Import-tweaks value: \"{0}\"", launchParams.TweaksFilePath);

                // The status line appears only if the tweak file exists, but the tweak path is
                // passed to CreateInstance either way.
                if (File.Exists(launchParams.TweaksFilePath))
                {
                    splash.UpdateStatus(String.Format("Merging protocol tweaks: {0}...", Path.GetFileName(launchParams.TweaksFilePath)));
                }

                RecentFilesManager.IgnoreFiles = launchParams.IgnoreMruUpdates;

                var dataHub = AssayProtocolDataHub.CreateInstance(launchParams.AssayPackageFilePath, launchParams.TweaksFilePath);
                dataHub.SetAnalysisLogFilePath(launchParams.CalculationLogFilePath, launchParams.ErrorLogFilePath);

                // The tweak save applies only to packages opened as protocols; results packages
                // skip it.
                if (dataHub.Settings.IsOpenedAsProtocol)
                {
                    if (launchParams.TweaksSaveProtocol)
                    {
                        try
                        {
                            // Popups are enabled only for the validate-and-save step. The finally
                            // block turns them off again even when saving throws.
                            dataHub.IsPopupAllowed = true;
                            if (dataHub.ValidateProtocolVersion(false))
                            {
                                // The save runs only when ValidateProtocolVersion(false) returns
                                // true.
                                dataHub.Save(isSilentSave: true, persistPrintSettings: true, persistAnalysisSettings: true);
                            }
                        }                        
                        catch (AssayPackageIOException apioEx)
                        {
                            // A package I/O failure during the save is shown as a popup and does
                            // not fail initialization. Any other exception falls through to the
                            // outer catch.
                            PopupNotification.Show(apioEx.Message, "Save Protocol", NotificationType.Error, null);
                        }
                        finally
                        {
                            dataHub.IsPopupAllowed = false;
                        }
                    }
                }
                
                return dataHub;
            }
            catch (Exception ex)
            {
                Logger.Write.Fatal("Analysis initialization error occurred.", ex);
                exception = ex;
            }
            // Reached only through the outer catch, so exception is non-null whenever null is
            // returned.
            return null;
        }

        /// <summary>
        /// Uses a case-insensitive suffix match. Any other name, including one without an
        /// extension, is reported as "assay package".
        /// </summary>
        private static string GetAPTypeString(string anApName)
        {
            if (anApName.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase))
            {
                return "assay protocol";
            }
            if (anApName.EndsWith(".assay-results", StringComparison.OrdinalIgnoreCase))
            {
                return "assay results";
            }

            return "assay package";
        }

        private partial class Context
        {
            #region Data members ...

            /// <summary>
            /// Filled by PopulateContainer once the data hub exists, then handed to MacrosManager.
            /// </summary>
            private readonly IUnityContainer _container;
            private readonly AnalysisLaunchParameters _launchParams;
            /// <summary>
            /// Created on the thread that builds the Context. Its ShowDialog pumps that thread's
            /// dispatcher for as long as the launch runs.
            /// </summary>
            private readonly SplashWindow _splash;
            private readonly AnalysisMainWindow _mainWindow;
            /// <summary>
            /// Wraps the splash dispatcher. The background thread uses it to run main-window and
            /// dialog work on the UI thread: Send waits for the work to finish, while Post only
            /// queues it.
            /// </summary>
            private readonly SynchronizationContext _synchronizationContext;
            /// <summary>
            /// Assigned on the background thread by ExecuteInBackground, then read by Run's finally
            /// through the DataHub property.
            /// </summary>
            private AssayProtocolDataHub _dataHub;
            /// <summary>
            /// Returns null until ShowMainWindow sets the main window's DataContext, so every
            /// caller checks for null.
            /// </summary>
            private readonly Func<AnalysisMainViewModel> _mainWindowViewModelProvider;
            /// <summary>
            /// Set by ApplyImportedData when a blocked import aborts analysis. Once it is set,
            /// CalculateAndExport does nothing.
            /// </summary>
            private bool _isAnalysisInterrupted;
            

            public Context(object parentWindowHandle, AnalysisLaunchParameters launchParams)
            {
                if (launchParams == null)
                {
                    throw new ArgumentNullException("launchParams");
                }

                _container = new UnityContainer();
                _launchParams = launchParams;

                // The window is created here but not shown. ExecuteInBackground decides later
                // whether it is shown at all.
                _mainWindow = new AnalysisMainWindow() { Owner = parentWindowHandle.OwnerFromWindowHandle() };
                _mainWindowViewModelProvider = ObtainMainWindowViewModel;
                // In no-window mode this handler is never attached, so the splash is closed by the
                // background thread instead.
                if (!_launchParams.NoAppWin)
                {
                    _mainWindow.Loaded += MainWindowLoadedEventHandler;                    
                }
                _splash = new SplashWindow();
                // A WPF window's Dispatcher belongs to the thread that created it, so everything
                // sent through this context runs on the thread that calls Execute.
                _synchronizationContext = new DispatcherSynchronizationContext(_splash.Dispatcher);
                // UI-thread exceptions are logged and marked handled, so the dispatcher keeps
                // running instead of tearing down the application.
                _splash.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            }

            public AssayProtocolDataHub DataHub
            {
                get { return _dataHub; }
            }

            #endregion

            #region Implementation ...

            private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
            {
                PopupNotification.Show("Critical error occurred in the application. Please contact support for more detail.", "Critical Error", NotificationType.Error, null);
                Logger.Write.Fatal("Critical exception occurred in UI thread.", e.Exception);
                // Setting Handled stops the dispatcher from rethrowing the exception.
                e.Handled = true;
            }

            private void MainWindowLoadedEventHandler(object sender, RoutedEventArgs e)
            {
                // Unsubscribes first, so a later Loaded event does not queue a second close.
                _mainWindow.Loaded -= MainWindowLoadedEventHandler;
                // The close runs on a thread-pool thread because CloseSplash sleeps before
                // closing, and sleeping on the UI thread would freeze the window.
                bool queued = ThreadPool.QueueUserWorkItem(CloseSplash, null);
            }

            public Task<string> Execute()
            {
                // The order is license, shared services, parameter normalization, sign-in, and
                // then the background thread. Any refusal before the thread starts returns null,
                // and Run treats null as a failed launch.
                Logger.Write.Debug("Launch.Execute has started.");

                if (!MADLicense.ValidateLicense(null))
                {
                    return null;
                }

                // Must run before UserSignIn, which reads AdminData and EnhancedSecurity, whose
                // builders are injected in PrepareFundamentals.
                PrepareFundamentals();
                
                // Normalizes the parameters before sign-in and before the background thread reads
                // them.
                ProcessWork();

                if (!UserSignIn(_launchParams.AutoLogin))
                {
                    return null;
                }

                // Create a static/background thread and use it to perform background operations
                var taskCompletionSource = new TaskCompletionSource<string>();
                // As a background thread it does not keep the process alive on its own.
                var thread = new Thread(ExecuteInBackground) { IsBackground = true };
                // The thread is STA because it does UI work directly, for example showing message
                // boxes on permission refusals.
                thread.SetApartmentState(ApartmentState.STA);
                // The completion source is passed as the thread argument, and ExecuteInBackground
                // casts it back.
                thread.Start(taskCompletionSource);
                // The modal splash pumps this thread's dispatcher until some path calls
                // CloseSplash. All Send and Post calls from the background thread run inside this
                // loop, including the nested ShowDialog of the main window.
                var nullable = _splash.ShowDialog();
                // The task may still be pending here. When the main window is shown, it completes
                // only on the window's Closed event.
                return taskCompletionSource.Task;
            }

            private void ProcessWork()
            {
                // No window implies exit after processing. For example, NoAppWin=true with
                // Exit=false leaves Exit=true.
                _launchParams.Exit = _launchParams.Exit || _launchParams.NoAppWin;

                if (_launchParams.AssayPackageFilePath != null)
                {
                    AssignAbsoluteFilePath();

                    // Results packages cannot take a raw-data import or a calculation request.
                    // Both flags are cleared, and each one cleared produces an error message.
                    if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(_launchParams.AssayPackageFilePath), ".assay-results"))
                    {
                        if (!String.IsNullOrEmpty(_launchParams.RawDataFilePath))
                        {
                            _launchParams.RawDataFilePath = null;
                            SaamProvider.DisplaySaam(SaamProvider.ImportRawCommandArgumentIgnored, SaamMessageType.Error, true, true,
                                                     "Unexpected command line argument.\n/import-raw command-line argument is for use with assay-protocol file (not assay-results). The argument has been ignored.", null);
                        }

                        if (_launchParams.Calculate)
                        {
                            _launchParams.Calculate = false;
                            SaamProvider.DisplaySaam(SaamProvider.CalculationCommandArgumentIgnored, SaamMessageType.Error, true, true,
                                                     "Unexpected command line argument.\n/calc command-line argument is for use with assay-protocol file (not assay-results). The argument has been ignored.", null);
                        }
                    }
                }

                // Any report format forces a calculation. This runs after the results check, so a
                // results package with a report format set ends up with Calculate true again.
                _launchParams.Calculate = _launchParams.Calculate || _launchParams.ReportFormat != ReportFormat.None;
            }

            /// <summary>
            /// Only bare file names are resolved. For example, "A1.assay-protocol" becomes
            /// AdminData.ProtocolsFolderPath combined with "A1.assay-protocol", and
            /// ".assay-results" names go under ResultsFolderPath. Paths that contain a directory,
            /// and other extensions, are left unchanged.
            /// </summary>
            private void AssignAbsoluteFilePath()
            {
                if (String.IsNullOrEmpty(Path.GetDirectoryName(_launchParams.AssayPackageFilePath)))
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(_launchParams.AssayPackageFilePath), ".assay-protocol"))
                    {
                        _launchParams.AssayPackageFilePath = Path.Combine(AdminData.ProtocolsFolderPath, _launchParams.AssayPackageFilePath);
                    }
                    else if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(_launchParams.AssayPackageFilePath), ".assay-results"))
                    {
                        _launchParams.AssayPackageFilePath = Path.Combine(AdminData.ResultsFolderPath, _launchParams.AssayPackageFilePath);
                    }
                }
            }

            private void PrepareFundamentals()
            {
                // 1) preparation
                DispatcherHelper.Initialize();
                // Injects the builders that later AdminData and EnhancedSecurity calls in this
                // class rely on.
                AdminData.InjectBuilder(AdminData.PreconfiguredPlugin);
                EnhancedSecurity.InjectBuilder(SecurityManagerClient.DefaultProviderWithAnonymousSupport);

                // 2) Help
                string helpFilePath = Path.Combine(NormeRexDesktopVariables.InstallationFolder, "Help", "NormeRex Desktop User's Guide.chm");
                HelpContext.Instance.InjectContext(HelpContext.FromFile(helpFilePath));

                ImportManager.Initialize(new NormeRex.Common.Desktop.ImportMethodProvider());
            }

            private static bool UserSignIn(bool anAutoLogin)
            {
                // The folder resolved by security takes precedence; the users' data root is used
                // only when it is null.
                var appDataRoot = EnhancedSecurity.GetResolvedRootFolder() ?? AdminData.UsersDataRootFilePath;
                // Sign-in fails unless data folders are configured and DataRootFilePath equals the
                // resolved root. string.Equals is ordinal and case-sensitive, so paths that differ
                // only in case are treated as different.
                if (!NormeRexDesktopVariables.IsDataRootConfigured || !AdminData.DataRootFilePath.Equals(appDataRoot))
                {
                    ShowExceptionMsgBox("NormeRex data folders do not exist. Please launch NormeRex Explorer to prepare data folders.");
                    return false;
                }

                // When the configuration check fails, this returns false without showing a message
                // of its own.
                if (!EnhancedSecurity.ValidateConfiguration())
                {
                    return false;
                }

                // With enhanced security disabled, no login is attempted and sign-in succeeds.
                if (EnhancedSecurity.Client.IsEnabled)
                {
                    if (!EnhancedSecurity.Client.LogIn(anAutoLogin))
                    {
                        // Only a failed auto-login gets a message here; an interactive login that
                        // fails or is cancelled returns quietly.
                        if (anAutoLogin)
                        {
                            ShowExceptionMsgBox("The autologin account is not available.");
                        }

                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// This method executes on a background thread.
            /// </summary>
            private void ExecuteInBackground(object result)
            {
                // Order: update the splash, set up recent files for the user, and try the
                // new-protocol path. Otherwise validate the parameters and permissions, load the
                // hub, fill the container, run the post-load steps, and finally hand over to the
                // main window or finish in no-window mode. Every path that ends here completes or
                // faults cs, or leaves it to the main window's Closed event.
                Logger.Write.Debug("Launch.ExecuteInBackground has started.");

                TaskCompletionSource<string> cs = (TaskCompletionSource<string>)result;

                if (!String.IsNullOrEmpty(_launchParams.AssayPackageFilePath))
                {
                    string typeString = GetAPTypeString(Path.GetFileName(_launchParams.AssayPackageFilePath));
                    _splash.UpdateStatus(String.Format("Loading {0}...", typeString));
                }
                else
                {
                    _splash.UpdateStatus("Loading...");
                }

                // An empty user name is used when enhanced security is off.
                RecentFilesManager.Initialize(EnhancedSecurity.Client.IsEnabled ? EnhancedSecurity.Client.LoggedInUserName : "");

                // When the new-protocol path is taken, it has already completed or faulted cs.
                if (TryCreateNewProtocol(cs))
                {
                    return;
                }

                Exception exception = null;
                Operation launchOperation = null;

                // If validation fails, exception is set, launchOperation stays null and _dataHub
                // is never loaded. Only the fault branch below then runs.
                if (TryValidateLaunchParameters(out exception))
                {
                    // A path ending in ".assay-protocol" selects LaunchProtocol; any other
                    // validated package is opened as results.
                    launchOperation = _launchParams.AssayPackageFilePath.EndsWith(".assay-protocol") ? Operations.LaunchProtocol : Operations.OpenResults;
                    if (!EnhancedSecurity.CanPerformOperation(launchOperation))
                    {
                        Logger.Write.Error($"You do not have permission to perform this operation\n({launchOperation.Def} {launchOperation.Op}).");
                        // Closing the splash ends its ShowDialog in Execute. The task then
                        // completes with a null result, so Run returns true.
                        _splash.CloseSplash();
                        var mboxResult = MessageBox.Show($"You do not have permission to perform this operation\n({launchOperation.Def} {launchOperation.Op}).", "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand);
                        // The refusal completes the task with a null result rather than an
                        // exception, so Run shows no error dialog.
                        cs.SetResult(null);
                        return;
                    }

                    // When refused, TryValidatePackageOpenOperation has already closed the splash
                    // and completed cs.
                    if (!TryValidatePackageOpenOperation(cs)) return;
                    
                    _dataHub = Initialize(_launchParams, _splash, out exception);
                }

                // Initialize returns null only together with an exception, so a null exception
                // here means _dataHub is set.
                if (exception == null)
                {
                    PopulateContainer(_dataHub);
                    // Runs the command-line imports and auto-print. In no-window mode it also runs
                    // calculation and export, all on this thread while the splash is still
                    // visible.
                    exception = Post_Initializations(_dataHub);
                }

                if (exception != null)
                {
                    // The fault is set before the splash closes. When ShowDialog returns in
                    // Execute, the task is already faulted, and Run's Wait throws.
                    cs.SetException(exception);
                    _splash.CloseSplash();

                    return;
                }

                EnhancedSecurity.AddAuditTrailEntryOperation(launchOperation, string.Format("Package loaded: {0}", _launchParams.AssayPackageFilePath));

                if (!_launchParams.NoAppWin)
                {
                    EnhancedSecurity.AddLogOutMonitoringForWindow(_mainWindow);
                    // The task completes only when the main window closes, so Run stays blocked
                    // for the window's lifetime.
                    _mainWindow.Closed += (sender, e) => cs.SetResult(null);
                    // The window starts topmost unless NoTopmost was given. ReleaseTopmost clears
                    // the flag later.
                    var viewModel = new DataHubEventPacket(_dataHub, !_launchParams.NoTopmost);

                    // Send blocks until ShowMainWindow has run on the UI thread, so
                    // viewModel.Error is already written when it is read on the next line.
                    _synchronizationContext.Send(ShowMainWindow, viewModel);

                    if (viewModel.Error != null)
                    {
                        cs.SetException(viewModel.Error);
                        _splash.CloseSplash();
                        return;
                    }

                    // This second Loaded handler starts package processing, that is auto-print,
                    // calculation and export, on a separate thread once the window is loaded.
                    _mainWindow.Loaded += CloseWindowEventHandler;
                    // Only queued. The modal ShowDialog then runs nested inside the splash's
                    // dispatcher loop, and its Loaded event closes the splash after a short delay.
                    _synchronizationContext.Post(ShowMainWindowDialog, cs);
                    // Queued after the dialog call, so it runs within the dialog's nested loop:
                    // the window opens topmost and then drops the flag.
                    _synchronizationContext.Post(ReleaseTopmost, null);
                    return;
                }
                // In no-window mode Exit is always true (see ProcessWork), and calculation has
                // already happened inside Post_Initializations.
                if (_launchParams.Exit)
                {
                    _splash.CloseSplash();
                    _dataHub.Dispose();
                    cs.SetResult(null);
                } 
            }

            private void PopulateContainer(AssayProtocolDataHub aDataHub)
            {
                // The same provider instance is registered under three service types, so all three
                // resolve to one object tied to this hub.
                var provider = DataHubDynamicMacro.Create(aDataHub);
                _container.RegisterInstance(typeof(IAnalysis), provider);
                _container.RegisterInstance(typeof(ScriptHostBase), provider);
                _container.RegisterInstance(typeof(IScriptHost), provider);
                // The container is handed over only after all registrations, so macro code
                // resolves the current hub's provider.
                MacrosManager.InitDependencyContainer(_container);
            }

            private bool TryCreateNewProtocol(TaskCompletionSource<string> cs)
            {
                // && binds tighter than ||. The wizard runs when the raw file exists and either no
                // package path is given or the given path is a missing ".assay-protocol" file. For
                // example, raw "r.csv" that exists plus a missing "New.assay-protocol" starts the
                // wizard with the name "New".
                if (!String.IsNullOrEmpty(_launchParams.RawDataFilePath) 
                    && File.Exists(_launchParams.RawDataFilePath) &&
                    (String.IsNullOrEmpty(_launchParams.AssayPackageFilePath)
                     || !File.Exists(_launchParams.AssayPackageFilePath) 
                     && _launchParams.AssayPackageFilePath.EndsWith(".assay-protocol")))
                {// the raw-file-drop launching.  A new protocol will be created.
                    // The location check runs only when a package path was given, because it
                    // compares that path against the data root.
                    if (!String.IsNullOrEmpty(_launchParams.AssayPackageFilePath) && !TryValidatePackageOpenOperation(cs))
                    {
                        return true;
                    }

                    try 
                    {
                        // The name is null when no package path was given, and the wizard receives
                        // it as such.
                        var protocolName = String.IsNullOrEmpty(_launchParams.AssayPackageFilePath) ? null : Path.GetFileNameWithoutExtension(_launchParams.AssayPackageFilePath);
                        var importRawFiles = new[] { _launchParams.RawDataFilePath };
                        var parameter = new NewProtocolWizardParameters(cs, protocolName, importRawFiles);

                        // Send blocks until the wizard closes on the UI thread;
                        // ShowNewProtocolWizard closes the splash first.
                        _synchronizationContext.Send(ShowNewProtocolWizard, parameter);
                        // The launch task ends with a null result whatever the wizard's outcome,
                        // so Run returns true.
                        cs.SetResult(null);
                    }
                    catch (Exception ex)
                    {
                        // A failure from the wizard faults the task, and Run shows it in an error
                        // box.
                        cs.SetException(ex);
                    }

                    // Returns true whether the wizard ran, failed or was refused, because cs has
                    // been completed in every case.
                    return true;
                }

                return false;
            }

            private bool TryValidateLaunchParameters(out Exception anException)
            {
                // The checks run in order (missing argument, missing file, unsupported extension),
                // and the first failure provides the message.
                anException = null;

                if (String.IsNullOrEmpty(_launchParams.AssayPackageFilePath))
                {
                    anException = new MAAInitialilzationException("This application requires an argument to start.", null);
                }
                else if (!File.Exists(_launchParams.AssayPackageFilePath))
                {
                    anException = new MAAInitialilzationException(String.Format("Can't launch Analysis with {0} because it does not exist. This file may have been renamed, moved, or deleted.", _launchParams.AssayPackageFilePath), null);
                }
                else if (!ValidateFileExtention(_launchParams.AssayPackageFilePath))
                {
                    anException = new MAAInitialilzationException("The given file type is not supported.", null);
                }

                return anException == null;
            }

            private bool TryValidatePackageOpenOperation(TaskCompletionSource<string> cs)
            {
                // The root is normalized to exactly one trailing separator, so the prefix check
                // matches only paths inside the folder. For example, "D:\Data" or "D:\Data\" both
                // become "D:\Data\", which matches "D:\Data\p.assay-protocol" but not
                // "D:\Data2\p.assay-protocol".
                var dataRoot = AdminData.DataRootFilePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Users allowed to open from other locations skip the folder check entirely.
                if (!EnhancedSecurity.CanPerformOperation(Operations.OpenFromOtherLocation) && !_launchParams.AssayPackageFilePath.StartsWith(dataRoot, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Write.Error($"You do not have permission to open an assay package located outside {AdminData.DataRootFilePath} .");
                    _splash.CloseSplash();
                    var mboxResult2 = MessageBox.Show("You do not have permission to open an assay package located outside your NormeRex data root folder.", "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // The refusal completes cs with a null result after the splash is closed, so
                    // the caller must return without further work.
                    cs.SetResult(null);
                    return false;
                }

                return true;
            }

            private static bool ValidateFileExtention(string anApFilePath)
            {
                // Path.GetExtension returns an empty string for a name without a dot, and such a
                // file is rejected.
                string ext = Path.GetExtension(anApFilePath);
                if (String.IsNullOrEmpty(ext))
                {
                    return false;
                }

                var allowedExtensions = new string[] {".assay-protocol", ".assay-results"};

                // The comparison ignores case, so "run.ASSAY-RESULTS" is accepted.
                return allowedExtensions.Any(e => StringComparer.OrdinalIgnoreCase.Equals(e, ext));
            }
            
            private void CloseSplash(object state)
            {
                // Runs on a thread-pool thread. It waits 600 ms after the main window's Loaded
                // event before closing the splash.
                Thread.Sleep(600);
                _splash.CloseSplash();
            }

            private void CloseWindowEventHandler(object sender, RoutedEventArgs e)
            {
                // Unsubscribes so processing starts once only, even if Loaded fires again.
                _mainWindow.Loaded -= CloseWindowEventHandler;
                // Processing runs on its own STA background thread. The UI thread stays free to
                // pump while the calculation blocks.
                var thread = new Thread(MainThreadOnBackgroundThread) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            private void ReleaseTopmost(object state)
            {
                // The window is activated first and then stops being topmost, so it keeps focus
                // without staying above other windows.
                bool result = _mainWindow.Activate();
                _mainWindow.Topmost = false;
            }

            private void MainThreadOnBackgroundThread()
            {
                // Runs on the thread started from CloseWindowEventHandler, after the main window
                // has loaded.
                ProcessPackage(_dataHub);
                // Posted, not sent, so this thread does not wait for the view model to handle the
                // calculation-completed notification.
                _synchronizationContext.Post(ClearCustomTitle, null);
            }

            /// <summary>
            /// Runs after the hub is loaded. Raw-data, sample-ID and container-ID imports happen
            /// only for packages opened as protocols, then auto-print, then, in no-window mode,
            /// calculation and export. Any exception disposes the hub and is returned wrapped, not
            /// thrown, so ExecuteInBackground can fault the launch task.
            /// </summary>
            private Exception Post_Initializations(AssayProtocolDataHub aDataHub)
            {
                try
                {
                    Logger.Write.DebugFormat("Import-raw value: \"{0}\"", _launchParams.RawDataFilePath);

                    if (aDataHub.Settings.IsOpenedAsProtocol)
                    {
                        if (!String.IsNullOrEmpty(_launchParams.RawDataFilePath))
                        {
                            // The raw-data import is skipped without an error when the license
                            // does not allow editing the package.
                            if (aDataHub.CheckLicenseAllowsPackageEditing())
                            {
                                ImportRawDataAndApplyToPackage(aDataHub);
                            }
                        }

                        if (!String.IsNullOrWhiteSpace(_launchParams.SampleIDsFilePath))
                        {
                            ImportSamlpeIDsAndApplyToPackage(aDataHub);
                        }

                        if (!String.IsNullOrWhiteSpace(_launchParams.ContainerIDsFilePath))
                        {
                            ImportContainerIDsAndApplyToPackage(aDataHub);
                        }
                    }
                    else
                    {
                        Logger.Write.Debug("The results package is launched, any command-line import operations are suppressed.");
                    }

                    // A null window is passed because the main window has not been shown yet at
                    // this point.
                    ProcessAutoPrint(aDataHub, null);

                    if (_launchParams.NoAppWin)
                    {
                        CalculateAndExport(aDataHub, false);
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    // The hub is disposed here, so ExecuteInBackground must not use it after an
                    // error is returned.
                    aDataHub.Dispose();
                    Logger.Write.Error("Failed to perform splash-time init instructions.", ex);
                    return new AnalysisInitializationException("Failed to complete the application initialization.", ex);
                }
            }

            private void ProcessPackage(AssayProtocolDataHub aDataHub)
            {
                // Read-only status is checked on the original package file: the protocol path for
                // protocols, the results path otherwise.
                var packageFile = new FileInfo(aDataHub.Settings.IsOpenedAsProtocol ? aDataHub.Settings.OriginalProtocolPath : aDataHub.Settings.OriginalResultsPath);
                if (packageFile.IsReadOnly)
                {
                    // Only a warning; the package stays open.
                    SaamProvider.DisplaySaam(SaamProvider.ProtocolReadonly, SaamMessageType.Error, false, false, $"The {aDataHub.Settings.ProtocolName} file is read-only. Changes cannot be saved to this file.", SaamProvider.ProtocolReadonlyKey);
                }

                // The second auto-print pass, this time with the main window available.
                ProcessAutoPrint(aDataHub, _mainWindow);
                CalculateAndExport(aDataHub, false);

                if (_launchParams.Exit)
                {
                    // Send waits for CloseAndExit, which kills the process, so an Exit launch ends
                    // here.
                    _synchronizationContext.Send(CloseAndExit, null);
                }
            }

            /// <summary>
            /// A calculation runs when Calculate was requested, or, in a foreground call, when a
            /// results package with existing NUV results is opened. reportPath is replaced by the
            /// latest report path only after a successful calculation, and the File.Exists check on
            /// it decides whether export and print happen. With isBackgroundCalc true, progress
            /// goes to the splash status; with it false, it goes to the main window's view model.
            /// </summary>
            private void CalculateAndExport(AssayProtocolDataHub aDataHub, bool isBackgroundCalc)
            {
                if (_isAnalysisInterrupted)
                {
                    return;
                }

                string reportPath = Constants.EmptyString;

                // For example, a results package with NUV results opened with a window calculates
                // even without /calc. The same package processed as a background calc does not.
                if ((!aDataHub.Settings.IsOpenedAsProtocol && aDataHub.Settings.Results.NUV.Exists && !isBackgroundCalc) ||
                    _launchParams.Calculate)
                {
                    if (!EnhancedSecurity.CanPerformOperation(Operations.Calculate))
                    {
                        string warnMessage = $"You do not have permission to perform this operation\n({Operations.Calculate.Def} {Operations.Calculate.Op}).";
                        Logger.Write.Warn(warnMessage);
                        if (!isBackgroundCalc)
                        {
                            // Without permission, the refusal is logged, and foreground runs also
                            // show a message. No calculation happens.
                            SaamProvider.DisplaySaam(SaamProvider.CanNotPerformCalculate, SaamMessageType.Error, true, false, warnMessage);
                        }
                    }
                    else
                    {
                        if (isBackgroundCalc)
                        {
                            _splash.UpdateStatus("Calculating...");
                        }
                        else
                        {
                            // Send makes the view model switch to its background display before
                            // the calculation starts.
                            _synchronizationContext.Send(ShowWindowInBackground, null);
                        }

                        if (!aDataHub.HasUserChanges)
                        {
                            // Version settings are persisted only when the user has made no
                            // changes.
                            aDataHub.PersistVersionSettings(false, true);
                        }

                        if (_launchParams.NoSaveProtocolOnCalc)
                        {
                            // The override is set only for this calculation and reset to null
                            // right after it, so later saves follow the normal rule.
                            aDataHub.SaveChangesToProtocolOverride = false;
                        }

                        var calculate = aDataHub.PerformProtocolAnalysisInBackground(!isBackgroundCalc, false);
                        // Blocks this thread until the calculation finishes. This is why it is
                        // never called on the UI thread.
                        calculate.Wait();
                        aDataHub.SaveChangesToProtocolOverride = null;

                        if (calculate.Result)
                        {
                            reportPath = aDataHub.Settings.Results.Latest.ReportFilePath;
                        }
                    }
                }

                bool reportExist = File.Exists(reportPath);          

                if (!reportExist && !isBackgroundCalc)
                {
                    // In the foreground, a missing report still returns the window from its
                    // background display.
                    _synchronizationContext.Post(ShowInBackground, null);
                }

                if (reportExist)
                {
                    if (_launchParams.ReportFormat != ReportFormat.None)
                    {
                        if (isBackgroundCalc)
                        {
                            _splash.UpdateStatus("Exporting...");
                        }
                        // Export runs only when a report exists and a report format was requested.
                        CalculatedReportExport(aDataHub, reportPath);
                    }
                }

                if (reportExist)
                {
                    if (_launchParams.Print)
                    {
                        if (isBackgroundCalc)
                        {
                            _splash.UpdateStatus("Printing...");
                        }
                        // Printing also requires an existing report.
                        aDataHub.ProcessAutoPrint(aDataHub.Settings.IsOpenedAsProtocol, true, isBackgroundCalc);
                    }
                }
            }

            private void CalculatedReportExport(AssayProtocolDataHub aDataHub, string aReportFilePath)
            {
                bool isPolicyAllowed = true;

                // When export is not permitted, the refusal is logged by
                // ReportExportOperationAllowed and no export happens.
                if (!ReportExportOperationAllowed())
                {
                    return;
                }

                if (_launchParams.ReportFormat == ReportFormat.PDF || _launchParams.ReportFormat == ReportFormat.XSLT)
                {
                    // Only PDF and XSLT exports depend on the Exports license feature; other
                    // formats pass this step.
                    bool isPDFLicensed = MADLicense.Instance.CurrentLicenseHasFeature(LicenseFeature.Exports);

                    if (!isPDFLicensed)
                    {
                        // Send waits until the user answers the upgrade box, and the export is
                        // then skipped.
                        _synchronizationContext.Send(ShowLicensingUpgradeMessageBox, null);
                    }

                    isPolicyAllowed = isPDFLicensed;
                }

                if (isPolicyAllowed)
                {
                    // A named mutex is held for the whole export and open step.
                    using (var mutex = new ProcessWideMutex(-1, "ReportCreating"))
                    {
                        Core.Reporting.ExportAndOpenCalculatedReport(aDataHub, aReportFilePath, _launchParams.ReportFormat, !_launchParams.ReportNoLaunch, false, _launchParams.XsltOutputExtension, _launchParams.XsltFilePath);
                    }
                }
            }

            private bool ReportExportOperationAllowed()
            {
                // Each report format maps to its own security operation.
                var op = NormeRex.Desktop.Shared.Reporting.Reporting.GetOperation(_launchParams.ReportFormat);
                if (EnhancedSecurity.CanPerformOperation(op))
                {
                    return true;
                }
                else
                {
                    Logger.Write.Warn($"You do not have permission to perform this operation\n({op.Def} {op.Op}).");
                    return false;
                }
            }

            private void ShowLicensingUpgradeMessageBox(object _)
            {
                // The splash is used as the owner window. OK runs the license-upgrade command;
                // Cancel does nothing.
                var result = MessageBox.Show(_splash, "The protocol contains a custom export setting. Your software license does not support this feature. Upgrade your license to enable this feature.", "Export", MessageBoxButton.OKCancel);

                if (result == MessageBoxResult.OK)
                {
                    LicenseManagementViewModel.Instance.UpgradeLicenseCommand.Execute(null);
                }
            }

            private void ImportContainerIDsAndApplyToPackage(AssayProtocolDataHub aDataHub)
            {
                var targets = aDataHub.GetOpenedImportTargets();
                // Container IDs go to the first target named "Plate IDs" or "Analytes". If there
                // is none, or it is not string-typed, an exception is thrown, and
                // Post_Initializations turns it into a launch failure.
                var containersTaget = targets.FirstOrDefault(x => x.ImportTargetName.Equals("Plate IDs") || x.ImportTargetName.Equals("Analytes"));

                if (containersTaget == null || containersTaget.DataType != DataType.String)
                {
                    string exceptionString = "Unable to import {0} from target where DataType is not {1}";
                    string section;
                    // The section name in the message follows the plex-container setting:
                    // "Container IDs" when it is on, "Analyte Names" otherwise.
                    if (aDataHub.Measurements.UsePlexContainers)
                    {
                        section = "Container IDs";
                    }
                    else
                    {
                        section = "Analyte Names";
                    }
                    
                    throw new AnalysisInitializationException(string.Format(exceptionString, section, DataType.String), null);
                }

                // An import setting defined in the protocol is still used for its import method,
                // but the file comes from the command line.
                var import = GetImportForTarget(containersTaget, aDataHub.Settings.Protocol.ImportFilePaths);

                if (import != null)
                {
                    SaamProvider.DisplaySaam(SaamProvider.ImportContainerIDsOverriden, SaamMessageType.Information, true, true, String.Format("{0} imported from command-line (this overrides the import setting defined in the protocol).", aDataHub.Measurements.UsePlexContainers ? "Container IDs" : "Analyte Names"), null);
                }

                string filePath = _launchParams.ContainerIDsFilePath;
                var importCointext = ImportContext.Create(DataType.String, null, null, Constants.EmptyString);
                // A null method is passed when the protocol has no import setting for the target.
                var result = ImportManager.ImportFromFile(filePath, importCointext, import == null ? null : (ImportMethod?)import.Method);

                // Outcomes and messages are handled by ApplyImportedData.
                ApplyImportedData(aDataHub, containersTaget, result, null, _launchParams.ContainerIDsFilePath);
            }

            private void ImportSamlpeIDsAndApplyToPackage(AssayProtocolDataHub aDataHub)
            {
                var targets = aDataHub.GetOpenedImportTargets();
                // Same flow as the container-ID import, but targeting "Sample IDs" only.
                var sampleIDsTarget = targets.FirstOrDefault(x => x.ImportTargetName.Equals("Sample IDs"));

                if (sampleIDsTarget == null || sampleIDsTarget.DataType != DataType.String)
                {
                    throw new AnalysisInitializationException(String.Format("Unable to import Sample IDs from target where DataType is not {0}", DataType.String), null);
                }

                var import = GetImportForTarget(sampleIDsTarget, aDataHub.Settings.Protocol.ImportFilePaths);

                if (import != null)
                {
                    SaamProvider.DisplaySaam(SaamProvider.ImportSampleIDsOverriden, SaamMessageType.Information, true, true, "Sample IDs imported from command-line (this overrides the import setting defined in the protocol).", null);
                }

                string filePath = _launchParams.SampleIDsFilePath;
                var importCointext = ImportContext.Create(DataType.String, null, null, Constants.EmptyString);
                var result = ImportManager.ImportFromFile(filePath, importCointext, import == null ? null : (ImportMethod?)import.Method);

                ApplyImportedData(aDataHub, sampleIDsTarget, result, null, _launchParams.SampleIDsFilePath);
            }

            private Import GetImportForTarget(IImportTarget aTarget, IEnumerable<string> anImportableFiles)
            {
                // For example, the target "Sample IDs" looks for the first importable path ending
                // in "Sample IDs.import.xml".
                var targetImportFileName = aTarget.ImportTargetName + ".import.xml";
                // A non-string target produces an error message and no import setting instead of
                // an exception.
                if (aTarget.DataType != DataType.String)
                {
                    var message = $"Unable to import {aTarget.ImportTargetName} data for a protocol without a {aTarget.ImportTargetName} section.";
                    Logger.Write.Error(message);
                    SaamProvider.DisplaySaam(Guid.NewGuid(), SaamMessageType.Error, true, false, message);
                    return null;
                }

                return NormeRexObjectSerializer.DeserializeFile<Import>(anImportableFiles.FirstOrDefault(importableFile => importableFile.EndsWith(targetImportFileName)));
            }

            private void ImportRawDataAndApplyToPackage(AssayProtocolDataHub aDataHub)
            {
                _splash.UpdateStatus("Reading raw data...");

                var targets = aDataHub.GetOpenedImportTargets();
                // The raw data goes to the first Double-typed target among the opened import
                // targets.
                IImportTarget target = targets.FirstOrDefault(x => x.DataType == DataType.Double);

                var import = target.GetImportForTarget(aDataHub.Settings.Protocol.ImportFilePaths);
                var result = aDataHub.ImportFromSource(import, new ImportSource(_launchParams.RawDataFilePath), true);
                // Imported file names are collected only after a successful import; otherwise an
                // empty list is passed on.
                IEnumerable<MetaData> importedFiles = Enumerable.Empty<MetaData>();
                if (result.Success)
                {
                    importedFiles = import.GetImportedFilenames(result.ImportedMethod, new[] { _launchParams.RawDataFilePath });
                }

                ApplyImportedData(aDataHub, target, result, importedFiles, _launchParams.RawDataFilePath);
            }

            /// <summary>
            /// Three outcomes. On success, the data is applied and logged, version settings are
            /// persisted, a package-edited event is raised (macros run unless suppressed), and a
            /// popup names the source. If the import was blocked during a calculation run, analysis
            /// is marked interrupted so CalculateAndExport does nothing, and the abort is audited.
            /// Any other failure is logged and shown.
            /// </summary>
            private void ApplyImportedData(AssayProtocolDataHub aDataHub, IImportTarget aTarget, ImportResult<double> anImportResult, IEnumerable<MetaData> anImportedFiles, string anApFilePath, bool aSuppressMacro = false)
            {
                if (anImportResult.Success)
                {
                    ImportHelpers.ApplyImportedDataAndAddLog(aTarget, aDataHub, anImportResult, anImportedFiles);
                    aDataHub.PersistVersionSettings(false, false);
                    aDataHub.RaisePackageEdited(!aSuppressMacro);

                    // For example, "Sample IDs imported from ids.txt." gets " (cells)" appended to
                    // the file name when the import method was FromCells.
                    var fileName = Path.GetFileName(anApFilePath) + (anImportResult.ImportedMethod == ImportMethod.FromCells ? " (cells)" : "");
                    var reportMessage = string.Format("{0} imported from {1}.", aTarget.ImportTargetName, fileName);
                    PopupNotification.Show(reportMessage, "Import", NotificationType.Information, null);
                }
                else if (anImportResult.GetImport() != null && _launchParams.Calculate)
                {
                    _isAnalysisInterrupted = true;

                    var failMessage = "Data analysis has been aborted because the measurement import was blocked.";
                    EnhancedSecurity.AddAuditTrailEntryOperation("AbortPackageAnalysis", failMessage);
                    PopupNotification.Show("Data analysis aborted.", "Import Blocked", NotificationType.Warning, null);
                    Logger.Write.Warn(failMessage);
                    SaamProvider.DisplaySaam(Guid.NewGuid(), SaamMessageType.Error, true, false, failMessage);
                }
                else
                {
                    var failMessage = String.Format("{0} import operation failed. {1}", aTarget.DataType, anImportResult.ErrorMessage);
                    Logger.Write.Warn(failMessage);
                    SaamProvider.DisplaySaam(Guid.NewGuid(), SaamMessageType.Error, true, false, failMessage);
                }
            }
            /// <summary>
            /// With a window, only an Automatic origin asks the user through a file dialog; other
            /// origins give string.Empty. Without a window, Unspecified picks the newest file in
            /// the folder, Manual returns its path unchanged, and Automatic gives string.Empty.
            /// </summary>
            private string ObtainCanonicalArchiveEntry(ImportData importFilePath, string defaultEntry, Window aWindow)
            {
                var result = string.Empty;
                if (aWindow != null)
                {
                    if (importFilePath.Origin == ImportDataOrigin.Automatic)
                    {
                        result = ObtainCanonicalArchiveEntryAssistedFileNavigation(aWindow, defaultEntry);
                    }
                }
                else
                {
                    switch (importFilePath.Origin)
                    {
                        case ImportDataOrigin.Unspecified:
                            result = ObtainCanonicalArchiveEntryUsingLatestFileInDataHubDataFolder(importFilePath.Path);
                            break;
                        case ImportDataOrigin.Manual:
                            result = importFilePath.Path;
                            break;
                    }
                }

                return result;
            }

            private string ObtainCanonicalArchiveEntryUsingLatestFileInDataHubDataFolder(string aPath)
            {
                try
                {
                    // Only the top folder is searched. An empty folder yields null from
                    // FirstOrDefault, and an enumeration failure yields string.Empty.
                    return Directory.EnumerateFiles(aPath, "*.*", SearchOption.TopDirectoryOnly).OrderByDescending(LatestCreateOrModifictionDate).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    Logger.Write.Error($"Failed to enumerate files in folder {aPath}.", ex);
                    return string.Empty;
                }
            }

            /// <summary>
            /// A missing file gets default(DateTime), so it sorts last under descending order. For
            /// example, a file created at 10:00 but last written at 09:00, as after a copy, counts
            /// as 10:00.
            /// </summary>
            private static DateTime LatestCreateOrModifictionDate(string filePath)
            {
                if (!File.Exists(filePath))
                {
                    return default(DateTime);
                }
                var lwtimeInfo = File.GetLastWriteTime(filePath);
                var createTimeInfo = File.GetCreationTime(filePath);
                Logger.Write.Debug(
                    $"{Path.GetFileName(filePath)} was created on {createTimeInfo:O} and last modified on {lwtimeInfo:O}");
                return lwtimeInfo < createTimeInfo ? createTimeInfo : lwtimeInfo;
            }

            private string ObtainCanonicalArchiveEntryAssistedFileNavigation(Window aWindow, string defaultEntry)
            {
                Func<string> selectFile = () =>
                {
                    string selectedFilePath;
                    using (Win32DialogManager.SetDialogCentered(aWindow))
                    {
                        // The dialog starts in the measurements folder and is centered on the
                        // given window.
                        EnhancedSecurity.TryProtectedFileOpen(AdminData.MeasurementsFolderPath, out selectedFilePath, aWindow, null, $"Please select worklist file for {defaultEntry}");
                    }

                    return selectedFilePath;
                };

                var dispatcher = aWindow.Dispatcher;
                // On the window's own thread the dialog opens directly. From any other thread,
                // Invoke blocks until the user has chosen.
                if (dispatcher.Thread == Thread.CurrentThread)
                {
                    return selectFile();
                }

                return (string)dispatcher.Invoke(selectFile);
            }
            #endregion

            #region Interaction Handlers ...

            private AnalysisMainViewModel ObtainMainWindowViewModel()
            {
                // Null until ShowMainWindow assigns the DataContext, or if it holds another type.
                return _mainWindow.DataContext as AnalysisMainViewModel;
            }

            /// <summary>
            /// The attribute lets this catch also receive corrupted-state exceptions on the .NET
            /// Framework.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            private void ShowMainWindowDialog(object aCompletionSource)
            {
                var completionSource = aCompletionSource as TaskCompletionSource<string>;
                try
                {
                    // Runs nested inside the splash's dispatcher loop and returns when the main
                    // window closes.
                    var dialogResult = _mainWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    Logger.Write.Error("Main window has thrown an exception.", ex);
                    if (completionSource != null)
                    {
                        // TrySetException returns false instead of throwing when the task is
                        // already completed, for example by the Closed handler.
                        bool isSet = completionSource.TrySetException(ex);
                    }
                    _mainWindow.Close();
                    _splash.CloseSplash();
                }
            }

            private void ClearCustomTitle(object someData)
            {
                // Despite the method name, the only action is to notify the view model that
                // calculation has completed.
                var viewModel = _mainWindowViewModelProvider();

                if (viewModel == null)
                {
                    return;
                }
                viewModel.OnCalculationCompleted();
            }

            private void CloseAndExit(object state)
            {
                _mainWindow.Close();
                // Kills the current process right after closing the window, so nothing after this
                // point runs, including Run's cleanup.
                Process.GetCurrentProcess().Kill();
            }

            private void ShowInBackground(object _)
            {
                // Does nothing when the main window has no view model yet.
                var viewModel = _mainWindowViewModelProvider();

                if (viewModel == null)
                {
                    return;
                }
                viewModel.ShowInBackground();
            }

            private void ShowWindowInBackground(object _)
            {
                var viewModel = _mainWindowViewModelProvider();

                if (viewModel == null)
                {
                    return;
                }

                viewModel.ShowWindowInBackground();
            }

            [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This exception is separately recorded.")]
            private void ShowMainWindow(object aDataPacket)
            {
                // Runs on the UI thread through Send. The view model is created with the requested
                // initial tab, and the topmost flag comes from the packet.
                DataHubEventPacket dataPacket = (DataHubEventPacket)aDataPacket;
                try
                {
                    var viewModel = new AnalysisMainViewModel(dataPacket.DataHub)
                    {
                        SelectedSectionIndex = _launchParams.InitialTab
                    };
                    _mainWindow.DataContext = viewModel;
                    _mainWindow.Topmost = dataPacket.IsTopmost;
                }
                catch (Exception ex)
                {
                    // On failure the hub is disposed and the error is written to the packet, where
                    // the background thread reads it after Send returns and faults the task.
                    dataPacket.DataHub.Dispose();
                    dataPacket.Error = ex;
                }
            }

            [HandleProcessCorruptedStateExceptions]
            private void ShowNewProtocolWizard(object aState)
            {
                // The splash closes before the wizard appears, which also ends the splash's
                // ShowDialog in Execute.
                _splash.CloseSplash();
                var parameters = aState as NewProtocolWizardParameters;
                // With no parameters, the wizard gets neither a name nor raw files.
                var wizardResult = ProtocolWizard.ProtocolWizard.ShowNewProtocolWizard(parameters == null ? null : parameters.ProtocolName, parameters == null ? null : parameters.ImportRawFiles);

                if (wizardResult.IsSuccess && wizardResult.ShouldLaunchProtocol)
                {
                    // The new protocol is launched only if the wizard succeeded, asked for a
                    // launch, and the user may launch protocols.
                    if (EnhancedSecurity.CanPerformOperation(Operations.LaunchProtocol))
                    {
                        AssayPackageOperations.LaunchAssayPackage(wizardResult.ProtocolPath, false, wizardResult.LaunchArgs);
                    }
                }
            }
            #endregion

            private class DataHubEventPacket
            {
                /// <summary>
                /// Carries the data hub and topmost flag to the UI thread and brings any creation
                /// error back.
                /// </summary>
                private readonly bool _isTopmost;

                public DataHubEventPacket(AssayProtocolDataHub aDataHub, bool anIsTopmost)
                {
                    DataHub = aDataHub;
                    _isTopmost = anIsTopmost;
                }

                public AssayProtocolDataHub DataHub { get; private set; }

                public bool IsTopmost
                {
                    get { return _isTopmost; }
                }

                /// <summary>
                /// Written by ShowMainWindow on the UI thread and read by the background thread
                /// after Send returns.
                /// </summary>
                public Exception Error { get; set; }
            }

            private class NewProtocolWizardParameters
            {
                /// <summary>
                /// Null when the launch gave no package path.
                /// </summary>
                private readonly string _protocolName;
                private readonly string[] _importRawFiles;
                private readonly TaskCompletionSource<string> _task;

                public NewProtocolWizardParameters(TaskCompletionSource<string> aTask, string aProtocolName = null, string[] anImportRawFiles = null)
                {
                    _protocolName = aProtocolName;
                    _importRawFiles = anImportRawFiles;
                    _task = aTask;
                }

                public string ProtocolName
                {
                    get { return _protocolName; }
                }

                public string[] ImportRawFiles
                {
                    get { return _importRawFiles; }
                }

                public TaskCompletionSource<string> Task
                {
                    get { return _task; }
                }
            }
        }
        #endregion
    }
}
