/*
 * Drives application start-up for the assay package named in the launch parameters. LoadAsync
 * checks the license, security configuration, assay data setup and login in turn, then either
 * opens the Protocol Wizard for a raw measurement file or loads the package. Loading checks the
 * path, permissions, approval and data-root location, builds and registers the package content,
 * imports tweaks and creates the data hub. It then either shows MainWindow2 or runs the imports
 * and calculation without a window. Every service property resolves from the shared dependency
 * container on each read, and the launch parameters object has its Exit, Calculate,
 * RawDataFilePath and AssayPackageFilePath values rewritten in place as the launch proceeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;
using NormeRex;
using NormeRex.Data;
using NormeRex.Data.Roslyn;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Core.Scripting;
using NormeRex.Desktop.Analysis.LaunchRoutine;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.DataImport;
using NormeRex.Desktop.Reporting;
using NormeRex.Desktop.Security;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.ProtocolWizard;
using NormeRex.PlugIns.Reporting;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;
using NormeRex.Scripting.Events;
using NormeRex.Scripting.Events.EventModelParameters;
using ReportTargetType = NormeRex.ReportXmlConversion.TargetType;
using ReportFormat = NormeRex.PlugIns.Reporting.ReportFormat;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;

namespace ImportWizard
{
    /// <summary>
    /// Class PackageLauncher.
    /// </summary>
    internal partial class PackageLauncher
    {
        /// <summary>
        /// Source of every service and view object below. The constructor rejects null.
        /// RegisterPackageContent, ConfigureMainWindow and the scripting registrations add
        /// instances, singletons and factories to it during the launch.
        /// </summary>
        private readonly IDependencyContainer container;

        /// <summary>
        /// Launch parameters.
        /// </summary>
        private readonly AnalysisLaunchParameters launchParams;

        #region Private properties.

        /// <summary>
        /// Package import hub.
        /// </summary>
        private IImporterHub PackageImport
        {
            // Like every property in this region, it calls Resolve on each read and caches
            // nothing. Which instance comes back depends on how the container registered the type.
            get { return this.container.Resolve<SetoutsImportTask>(); }
        }

        /// <summary>
        /// Preconfigured package import hub.
        /// </summary>
        private IImporterHub PreconfigurationImport
        {
            get { return this.container.Resolve<SetoutImporter>(); }
        }

        /// <summary>
        /// Assay protocol data hub.
        /// </summary>
        public AssayProtocolDataHub ProtocolDataHub
        {
            get
            {
                // Returns null instead of resolving when no AssayProtocolDataHub registration
                // exists.
                if (this.container.IsRegistered<AssayProtocolDataHub>())
                {
                    return this.container.Resolve<AssayProtocolDataHub>();
                }

                return null;
            }
        }

        /// <summary>
        /// Calculation service wrapper.
        /// </summary>
        private CalculationRunner CalculationRunner
        {
            get { return this.container.Resolve<CalculationRunner>(); }
        }

        /// <summary>
        /// Assay data.
        /// </summary>
        private IAssayData AssayData
        {
            get { return this.container.Resolve<IAssayData>(); }
        }

        /// <summary>
        /// Protected file operations.
        /// </summary>
        private IProtectedFileOperations ProtectedFileOperations
        {
            get { return this.container.Resolve<IProtectedFileOperations>(); }
        }

        /// <summary>
        /// Security manager client.
        /// </summary>
        private ISecurityManagerClient SecurityManagerClient
        {
            get { return this.container.Resolve<ISecurityManagerClient>(); }
        }

        /// <summary>
        /// ES signatures.
        /// </summary>
        private IElectronicSignatures ElectronicSignatures
        {
            get { return this.container.Resolve<IElectronicSignatures>(); }
        }

        /// <summary>
        /// ES Security configurator.
        /// </summary>
        private ISecurityConfigurator SecurityConfigurator
        {
            get { return container.Resolve<ISecurityConfigurator>(); }
        }

        /// <summary>
        /// Notifications Service.
        /// </summary>
        private INotificationService NotificationService
        {
            get { return this.container.Resolve<INotificationService>(); }
        }

        /// <summary>
        /// Package editors.
        /// </summary>
        private IPackageEditors PackageEditors
        {
            get { return this.container.Resolve<IPackageEditors>(); }
        }

        /// <summary>
        /// SAAM provider.
        /// </summary>
        private ISaamProvider SaamProvider
        {
            get { return this.container.Resolve<ISaamProvider>(); }
        }

        /// <summary>
        /// Message box manager.
        /// </summary>
        private IMessageBoxManager MessageBoxManager
        {
            get { return container.Resolve<IMessageBoxManager>(); }
        }

        /// <summary>
        /// Crash reporter.
        /// </summary>
        private CrashReporter CrashReporter
        {
            get { return this.container.Resolve<CrashReporter>(); }
        }

        /// <summary>
        /// Performance reporter.
        /// </summary>
        private PerformanceReporter PerformanceReporter
        {
            get { return this.container.Resolve<PerformanceReporter>(); }
        }

        /// <summary>
        /// License validator.
        /// </summary>
        private ILicenseValidator LicenseValidator
        {
            get { return this.container.Resolve<ILicenseValidator>(); }
        }

        /// <summary>
        /// Protocol wizard dialog.
        /// </summary>
        private IProtocolWizardDialog ProtocolWizardDialog
        {
            get { return this.container.Resolve<IProtocolWizardDialog>(); }
        }

        /// <summary>
        /// Notification screen.
        /// </summary>
        private INotificationScreen NotificationScreen
        {
            get { return this.container.Resolve<INotificationScreen>(); }
        }

        /// <summary>
        /// Assay package exports.
        /// </summary>
        private IAssayPackageExports AssayPackageExports
        {
            get { return container.Resolve<IAssayPackageExports>(); }
        }

        /// <summary>
        /// Target path manager.
        /// </summary>
        private TargetPathManager TargetPathManager
        {
            get { return container.Resolve<TargetPathManager>(); }
        }

        /// <summary>
        /// Reporting service.
        /// </summary>
        private NormeRex.Desktop.Analysis.Core.Reporting Reporting
        {
            get { return container.Resolve<NormeRex.Desktop.Analysis.Core.Reporting>(); }
        }

        /// <summary>
        /// Package content abstraction.
        /// </summary>
        private PackageContent PackageContent
        {
            get { return this.container.Resolve<PackageContent>(); }
        }

        /// <summary>
        /// File storage.
        /// </summary>
        private IFileStorage FileStorage
        {
            get { return container.Resolve<IFileStorage>(); }
        }

        /// <summary>
        /// Recent items.
        /// </summary>
        private IRecentItems Recents
        {
            get { return container.Resolve<IRecentItems>(); }
        }

        /// <summary>
        /// Logging.
        /// </summary>
        private ILog Log
        {
            get { return container.Resolve<ILog>(); }
        }

        /// <summary>
        /// View-model for the version page.
        /// </summary>
        private AnalysisViewModel VersionViewModel
        {
            get
            {
                // Null both when the view-model is unregistered and when NoAppWin is set, so
                // headless launches see no view-model. DoMinimalCalculation calls it through ?.
                // and so tolerates the null.
                if (this.container.IsRegistered<AnalysisViewModel>() && (!this.launchParams.NoAppWin))
                {
                    return this.container.Resolve<AnalysisViewModel>();
                }

                return null;
            }
        }

        /// <summary>
        /// Main window.
        /// </summary>
        private MainWindow2 MainWindow
        {
            get { return container.Resolve<MainWindow2>(); }
        }
        #endregion

        #region Ctors.

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageLauncher"/> class.
        /// </summary>
        /// <param name="container">The reference to the dependency container.</param>
        public PackageLauncher(IDependencyContainer container)
        {
            // Fails fast because every member dereferences the container. launchParams is resolved
            // once here, so the in-place changes later made to it are seen by all methods of this
            // instance.
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            this.container = container;
            this.launchParams = container.Resolve<AnalysisLaunchParameters>();

            // Create the dispatcher if required.
            DispatcherHelper.Initialize();
        }
        #endregion
        #region Main function.

        #region Main load function

        /// <summary>
        /// Loads the main window.
        /// </summary>
        /// <returns>A task object.</returns>
        /// <exception cref="AnalysisInitializationException"></exception>
        public async Task<SetoutChoice> LoadAsync()
        {
            // Each gate below ends the launch with SetoutChoice.Second on failure, in this order:
            // license, security configuration, assay data configuration, login. Only when all four
            // pass is the package path completed and the main launch routine run.
            this.Log.Debug("PackageLoader.Load has started.");

            // ValidateWithMessages is given null. A false result stops the launch before any
            // security or container setup takes place.
            if (!this.LicenseValidator.ValidateWithMessages(null))
            {
                return SetoutChoice.Second;
            }

            if (!await this.RegisterPreAppInitClasses())
            {
                // Security configuration did not initialize.
                return SetoutChoice.Second;
            }

            if (!this.RegisterAppDependencies())
            {
                // Assay data configuration did not initialize.
                return SetoutChoice.Second;
            }

            // AutoLogin from the launch parameters selects unattended login. Its failure is
            // explained by LogInAuthenticatedUser, not here.
            bool loginDone = await this.LogInAuthenticatedUser(this.launchParams.AutoLogin);

            if (!loginDone)
            {
                return SetoutChoice.Second;
            }

            // Runs after login and before the launch routine so that every later check
            // (permission, approval, data-root prefix, recent items) sees the completed path. For
            // example, a bare Plate1.assay-protocol becomes ProtocolsFolderPath combined with that
            // name.
            this.TrimFullPathCommandArgumentIfEmpty();

            return this.ExecuteMainLaunchRoutine();
        }

        private bool RegisterAppDependencies()
        {
            // Initialize receives the splash window. Any error in its result fails this gate, and
            // the result object is otherwise discarded.
            return !this.container.Resolve<IAssayDataConfigurator>().Initialize(this.NotificationScreen.Window).HasErrors;
        }

        /// <summary>
        /// Executes the main launch routine.
        /// </summary>
        /// <exception cref="AnalysisInitializationException"></exception>
        private SetoutChoice ExecuteMainLaunchRoutine()
        {
            this.Log.Debug("PackageLoader.ExecuteMainLaunchRoutine has started.");

            // Load the assay package.
            this.DisplayPackageLoadMessage();

            // Stage.First means the Protocol Wizard has already run, and Stage.Second means the
            // data-root check refused the package path. Stage.Third, and any other value, loads
            // the package. Exceptions from EvaluateLaunchType pass straight through.
            switch (this.EvaluateLaunchType())
            {
                case Stage.Second:
                    return SetoutChoice.Second;
                case Stage.First:
                    return SetoutChoice.First;
                case Stage.Third:
                default:
                    // InitializePackage is passed as the delegate to InvokeInScope, together with
                    // the PerformanceReporter and Level.Second. The SetoutChoice that
                    // InvokeInScope hands back is the launch result.
                    return ScopeExtensions.InvokeInScope<SetoutChoice>(this.PerformanceReporter, this.InitializePackage, Level.Second);
            }
        }

        private void DisplayPackageLoadMessage()
        {
            // An empty path gives a generic splash text. Otherwise the extension picks the
            // wording: for example, run1.assay-results shows Loading assay results...
            if (string.IsNullOrEmpty(this.launchParams.AssayPackageFilePath))
            {
                this.NotificationScreen.UpdateMessage("Loading...");
            }
            else
            {
                string assayPackageKind = GetAssayPackageKind(Path.GetFileName(this.launchParams.AssayPackageFilePath));

                this.NotificationScreen.UpdateMessage("Loading " + assayPackageKind + "...");
            }
        }

        private SetoutChoice InitializePackage()
        {
            // Short-circuit order matters. The file checks run first, and InitializeLaunch
            // (wrapped in InvokeInScope with Level.Third) runs only if they pass. Either one
            // failing ends the launch with SetoutChoice.Second.
            if (!this.RaisePackageLoadRelatedImportsRoutine() || !ScopeExtensions.InvokeInScope<bool>(this.PerformanceReporter, this.InitializeLaunch, Level.Third))
            {
                return SetoutChoice.Second;
            }

            this.Log.Debug("Created and registered AssayProtocolDataHub instance");

            // Always passes when security is disabled. When security is enabled, a session that is
            // no longer logged in ends the launch here.
            if (!this.SecurityIfEnabledValidateLoggedInUser())
            {
                return SetoutChoice.Second;
            }

            // Named for the headless case, but it handles both launch modes and returns whichever
            // result the chosen branch produces.
            return this.AssayProtocolLaunchedWithoutUI();
        }

        private bool RaisePackageLoadRelatedImportsRoutine()
        {
            // Throws AnalysisInitializationException instead of returning false. It also
            // guarantees a non-empty path, which DetermineOpenOperation needs because it calls
            // EndsWith on that path.
            this.ValidateAssayPackageFilePath();

            // The permission, approval and data-root checks each close the splash and show their
            // own message on failure, so this method only forwards false.
            if (!this.ValidateFileUserWantToOpen())
            {
                return false;
            }

            if (!this.ValidateProtocolApprovalFacts())
            {
                return false;
            }

            return this.ValidateFileUserWantToOpenLookLike();
        }

        private Stage EvaluateLaunchType()
        {
            // Cases traced: raw path empty gives Third; raw path set with a package that is not
            // .assay-protocol gives Third; raw path set with an existing protocol file gives
            // Third. A raw path set with no package, or with a missing .assay-protocol file, goes
            // on to the wizard.
            if (string.IsNullOrEmpty(this.launchParams.RawDataFilePath))
            {
                // Launched without raw file.

                return Stage.Third;
            }

            // Ensure raw measurement file name spec. compliance.

            string assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            if (!string.IsNullOrEmpty(assayPackageFilePath) && !assayPackageFilePath.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase))
            {
                // Launched with raw file name, but not with a protocol file.

                return Stage.Third;
            }
            else if (!string.IsNullOrEmpty(assayPackageFilePath) && this.ProtectedFileOperations.Execute(File.Exists, assayPackageFilePath, true))
            {
                // Launched with raw file name, but matches some existent protocol.

                return Stage.Third;
            }

            // From here on the wizard path is taken, so the raw file must exist. A missing or
            // inaccessible one throws instead of returning a stage.
            bool isRawPathLooksValid = this.ProtectedFileOperations.Execute(File.Exists, this.launchParams.RawDataFilePath, false);

            if (!isRawPathLooksValid)
            {
                throw new AnalysisInitializationException("Can't launch the Protocol Wizard with " + this.launchParams.RawDataFilePath + " measurements file path because it does not exist or is not accessible. This file may have been renamed, moved, or deleted.");
            }

            // The data-root test reads AssayPackageFilePath, not the raw file. With no package
            // path it tests an empty string, which never starts with the data root. A user without
            // OpenFromOtherLocation therefore gets Stage.Second here.
            if (!this.ValidateFileUserWantToOpenLookLike())
            {
                return Stage.Second;
            }

            try
            {
                // For C:\Protocols\New.assay-protocol the wizard is offered New as the protocol
                // name. With no package path it gets null.
                string assayPackageFilePartName = this.ResolveAssayPackageFileNamePart();

                var launchRequest = new WizardRequest(assayPackageFilePartName, new[] { this.launchParams.RawDataFilePath });

                this.InvokeProtocolWizard(launchRequest);

                // Final case - NPW has been launched.

                return Stage.First;
            }
            catch (Exception e)
            {
                this.Log.Error("NPW has thrown an exception.", e);

                // Logged and rethrown unchanged, so the caller of LoadAsync receives the wizard's
                // own exception.
                throw;
            }
        }

        /// <summary>
        /// Strips both the directory and the extension. Null or empty input yields null, not an
        /// empty string.
        /// </summary>
        private string ResolveAssayPackageFileNamePart()
        {
            string result;

            string assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            if (string.IsNullOrEmpty(assayPackageFilePath))
            {
                result = null;
            }
            else
            {
                result = Path.GetFileNameWithoutExtension(assayPackageFilePath);
            }

            return result;
        }

        private SetoutChoice AssayProtocolLaunchedWithoutUI()
        {
            // Launch flags are normalized before the audit entry and the start-up scripts, so both
            // branches below see the final Exit and Calculate values.
            this.EvaluateLaunchState();

            // The audit entry uses the same extension-derived operation that
            // ValidateFileUserWantToOpen checked earlier.
            this.SecurityManagerClient.AddAuditTrailEntryOperation(this.DetermineOpenOperation(), "Package loaded: " + this.launchParams.AssayPackageFilePath);

            this.RunStartupEventScripts();

            // With a window, the result comes from the UI path (Third or Second). Without one, the
            // splash-time path returns First or throws.
            if (!this.launchParams.NoAppWin)
            {
                return this.TryDisplayMainWindowLogUnhandled();
            }

            return this.TryPerformSplashTimeInitInstructionsLogUnhandled();
        }

        private static string GetAssayPackageKind(string fileName)
        {
            // The comparison is ordinal and case-insensitive, so run.ASSAY-RESULTS still reads as
            // assay results. Any other extension falls back to the generic assay package text.
            if (fileName.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase))
            {
                return "assay protocol";
            }

            if (fileName.EndsWith(".assay-results", StringComparison.OrdinalIgnoreCase))
            {
                return "assay results";
            }

            return "assay package";
        }
        #endregion
        #endregion

        #region Package initialization.

        private bool InitializeLaunch()
        {
            // Returns false only from the legacy-results check. Every exception is logged as fatal
            // and rethrown, so failures reach LoadAsync's caller instead of becoming a false
            // result.
            this.Log.Debug("Launch.Initialize has started.");

            try
            {
                // The package's kind on the splash first, then its file name (as the launch began
                // in the older Launch.Initialize)
                this.DisplayPackageLoadMessage();

                // Replaces the kind text just shown with the bare file name, for example Loading
                // Plate1.assay-protocol...
                string fileName = Path.GetFileName(this.launchParams.AssayPackageFilePath);

                this.NotificationScreen.UpdateMessage("Loading " + fileName + "...");

                // The content is built from the full path and registered before anything else. The
                // PackageContent property, used later by IsLegacyResultsWithoutCalculation,
                // SaveTweakedProtocol and RunStartupEventScripts, resolves it from the container.
                PackageContent packageContent = new PackageContent(this.container, this.launchParams.AssayPackageFilePath);

                this.RegisterPackageContent(packageContent);

                this.AddToRecentItems(packageContent);

                // Auto-commands are applied to the launch parameters only after the content and
                // its gateways are registered.
                this.container.Resolve<AutoCommandsApplier>().Apply(this.launchParams);

                // The tweak import result is kept so that the hub created next can be told the
                // package was edited.
                bool tweaksApplied = this.container.Resolve<TweaksImporter>().ImportProtocolTweaks(packageContent);

                this.Log.Debug("Initializing DataHub for " + this.launchParams.AssayPackageFilePath);

                // The hub is created only after the content is registered and tweaks are imported.
                // A tweak import that changed something is then reported to it through
                // RaisePackageEdited.
                AssayProtocolDataHub dataHub = new AssayProtocolDataHub(this.container);

                this.Log.Debug("DataHub instance created.");

                if (tweaksApplied)
                {
                    this.Log.Debug("Tweaks applied, raise package edited.");

                    dataHub.RaisePackageEdited(true, false, true);
                }

                // A legacy results file without calculated results stops the launch here, after
                // showing its own message box. Scripting is then never registered.
                if (!this.ValidateLegacyResults(dataHub))
                {
                    return false;
                }

                // Scripting registrations come before SaveTweakedProtocol, and before
                // RunStartupEventScripts, which resolves the EventScriptingManager factory
                // registered here.
                this.RegisterScriptingApis(this.container);

                this.RegisterEventScripting(this.container);

                this.SaveTweakedProtocol(dataHub);

                return true;
            }
            catch (Exception e)
            {
                // SaveTweakedProtocol catches its own AssayPackageIOException, so only other
                // failures from the steps above reach this handler.
                this.Log.Fatal("Analysis initialization error occurred.", e);

                throw;
            }
        }

        private void AddToRecentItems(PackageContent packageContent)
        {
            // The add runs inside a using block of a ProcessWideMutex named RecentFilesFileLoad.
            // The mutex object is disposed as soon as the add returns.
            using (new ProcessWideMutex(-1, "RecentFilesFileLoad"))
            {
                IRecentItems recentItems = this.Recents;

                // Packages not opened as protocols are recorded as Results; the rest are recorded
                // as Protocol.
                recentItems.Add(this.launchParams.AssayPackageFilePath, ((!packageContent.IsOpenedAsProtocol) ? NormeRex.PlugIns.Configuration.ItemType.Results : NormeRex.PlugIns.Configuration.ItemType.Protocol));
            }
        }

        private void RegisterPackageContent(PackageContent packageContent)
        {
            // One instance is registered under three keys, so the PackageContent property,
            // IAssayPackageContent consumers and IAssayPackageOperations consumers all get this
            // same object.
            this.container.RegisterInstance<PackageContent>(packageContent);

            this.container.RegisterInstance(typeof(IAssayPackageContent), packageContent);

            this.container.RegisterInstance(typeof(NormeRex.Desktop.Analysis.Package.IAssayPackageOperations), packageContent);

            // The gateway singletons are registered together with the content, before
            // AutoCommandsApplier runs in InitializeLaunch.
            this.container.RegisterSingleton<IAutoCommandsGateway, AutoCommandsGateway>();

            this.container.RegisterSingleton<IAssayGateway, AssayGateway>();
        }

        private void RunStartupEventScripts()
        {
            // Start-up event scripts run only for protocols; results packages skip them.
            if (!this.PackageContent.IsOpenedAsProtocol)
            {
                return;
            }

            // Resolved through the factory from RegisterEventScripting. The null checks make a
            // missing manager or executor a silent no-op.
            EventScriptingManager scriptingManager = this.container.Resolve<EventScriptingManager>();

            if (scriptingManager == null)
            {
                return;
            }

            // Preparation and execution both receive the default value of EventType.
            EventScriptingExecutor<EventParametersBase> executor = scriptingManager.PrepareExecutor<EventParametersBase>(default(EventType));

            if (executor == null)
            {
                return;
            }

            executor.Execute(default(EventType));
        }

        private void SaveTweakedProtocol(AssayProtocolDataHub dataHub)
        {
            // Saves only when all three hold: opened as a protocol, TweaksSaveProtocol set, and
            // the protocol not read-only.
            if (!this.PackageContent.IsOpenedAsProtocol || !this.launchParams.TweaksSaveProtocol || this.PackageContent.IsProtocolReadonly())
            {
                return;
            }

            try
            {
                // Popups are allowed only for the version check and the save. The finally block
                // switches them off again even when the save fails.
                dataHub.IsPopupAllowed = true;

                // A false result from ValidateProtocolVersion(false) skips the save without any
                // message.
                if (!dataHub.ValidateProtocolVersion(false))
                {
                    return;
                }

                dataHub.Save(true);

                this.Log.Debug("Protocol saved after applied tweaks.");
            }
            catch (AssayPackageIOException e)
            {
                // Only AssayPackageIOException is caught. It is logged and shown as an error
                // notification, and the launch continues; other exceptions propagate to
                // InitializeLaunch.
                this.Log.Error("Failed to save the protocol.", e);

                this.NotificationService.Show(e.Message, "Save Protocol", NotificationType.Error, null);
            }
            finally
            {
                dataHub.IsPopupAllowed = false;
            }
        }

        private bool ValidateLegacyResults(AssayProtocolDataHub dataHub)
        {
            if (!this.IsLegacyResultsWithoutCalculation())
            {
                return true;
            }

            // The message embeds dataHub.Parameters.Version, so the hub must exist before this
            // check runs.
            string message = "This legacy results file contains no calculated results; this type of file is no longer supported. To open this results file, please revert to an earlier version of NormeRex Desktop. " + string.Format("This file was created with NormeRex Desktop version {0}.", dataHub.Parameters.Version);

            this.Log.Error(message);

            // The box is owned by the splash window. Returning false makes InitializeLaunch, and
            // then InitializePackage, end the launch with SetoutChoice.Second.
            this.MessageBoxManager.Show(message, "NormeRex Analysis", MessageBoxButton.OK, MessageBoxImage.Exclamation, owner: this.NotificationScreen.Window);

            return false;
        }

        private bool IsLegacyResultsWithoutCalculation()
        {
            // True only for a results package whose NUV exists and whose Latest is null. Packages
            // opened as protocols never count as legacy.
            if (!this.PackageContent.IsOpenedAsProtocol && this.PackageContent.Results.NUV.Exists)
            {
                return this.PackageContent.Results.Latest == null;
            }

            return false;
        }
        #endregion

        #region Main window.

        private SetoutChoice TryDisplayMainWindowLogUnhandled()
        {
            // The imports run before the window is configured. Their outcome is captured by the
            // Loaded handler, which skips the calculation when they failed.
            bool importsSucceeded = this.PerformSplashTimeInitInstructions();

            this.ConfigureMainWindow();

            // Subscribed before Show so the handler fires on the window's first load.
            this.MainWindow.Loaded += (sender, args) => this.InitializeAndLoadUi(importsSucceeded);

            try
            {
                this.Log.Debug("Displaying the Main Window...");

                // The logged-in check is repeated just before showing. On failure the window has
                // already been configured but is never shown, and the result is Second.
                if (!this.SecurityIfEnabledValidateLoggedInUser())
                {
                    return SetoutChoice.Second;
                }

                // Setting MainWindow together with ShutdownMode.OnMainWindowClose makes WPF shut
                // the application down when this window closes.
                Application.Current.MainWindow = this.MainWindow;
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

                this.MainWindow.Show();

                return SetoutChoice.Third;
            }
            catch (Exception e)
            {
                this.Log.Error("MainWindow.Show() has thrown an exception.", e);

                throw;
            }
        }
        #endregion
        #region Splash Time code.

        private SetoutChoice TryPerformSplashTimeInitInstructionsLogUnhandled()
        {
            try
            {
                // Headless path: the calculation runs only when the imports succeeded, and always
                // with messages suppressed. Any exception disposes the hub and is rethrown wrapped
                // in AnalysisInitializationException.
                if (this.PerformSplashTimeInitInstructions())
                {
                    this.DoMinimalCalculation(true);
                }

                return SetoutChoice.First;
            }
            catch (Exception e)
            {
                this.ProtocolDataHub.Dispose();

                this.Log.Error("Failed to perform splash-time init instructions.", e);

                throw new AnalysisInitializationException("Failed to complete the application initialization.", e);
            }
        }

        /// <summary>
        /// Performs the command-line and preconfigured package imports.
        /// </summary>
        private bool PerformSplashTimeInitInstructions()
        {
            // Results packages skip both imports and report success, so the calculation can still
            // run for them.
            if (!this.PackageContent.IsOpenedAsProtocol)
            {
                this.Log.Debug("The results package is launched, any launch import operations are suppressed.");

                return true;
            }

            // Both imports always run. Each result is stored before the two are combined, so a
            // failed command-line import does not skip the preconfigured one.
            bool packageImportRoutineResult = this.PackageImport.Import().IsSuccess;

            this.Log.Debug("Executed package command-line import instructions. Successful: " + packageImportRoutineResult);

            bool preconfiguredImportRoutineResult = this.PreconfigurationImport.Import().IsSuccess;

            this.Log.Debug("Executed package preconfigured import instructions. Successful: " + preconfiguredImportRoutineResult);

            bool overallResult = packageImportRoutineResult && preconfiguredImportRoutineResult;

            // On failure, HandleInvalidImportResults names the command-line import if it failed,
            // otherwise the preconfigured one. For example, command-line ok and preconfigured
            // failed logs Preconfigured import failed.
            if (!(packageImportRoutineResult && preconfiguredImportRoutineResult))
            {
                this.HandleInvalidImportResults(packageImportRoutineResult);
            }

            return overallResult;
        }

        private void HandleInvalidImportResults(bool packageImportRoutineResult)
        {
            string importKind = !packageImportRoutineResult ? "Command-line import" : "Preconfigured import";

            this.Log.Error(importKind + " failed, any further operations are suppressed.");

            // The /calc notice appears only when calculation was requested and a window is used.
            // Headless launches only log the failure.
            if (this.launchParams.Calculate)
            {
                if (!this.launchParams.NoAppWin)
                {
                    this.SaamProvider.Display(KnownNotifications.CalculationCommandArgumentIgnored, SaamMessageType.Error, true, false, "Command-line argument /calc is suppressed due to failed " + importKind.ToLower() + ".");
                }
            }
        }

        private bool SecurityIfEnabledValidateLoggedInUser()
        {
            this.Log.Debug("ES validation for logged-in user, if relevant.");

            // With security disabled every user counts as valid. With it enabled, only the current
            // login state decides.
            if (this.SecurityManagerClient.IsEnabled)
            {
                return this.SecurityManagerClient.IsLoggedIn;
            }

            return true;
        }
        #endregion

        private bool ValidateFileUserWantToOpen()
        {
            Operation requiredOperation = this.DetermineOpenOperation();

            // The operation comes from the extension: .assay-protocol needs LaunchProtocol, and
            // anything else needs OpenResults.
            bool canPerformOperation = this.SecurityManagerClient.CanPerformOperation(requiredOperation, true, false);

            if (!canPerformOperation)
            {
                string message = $"You do not have permission to perform this operation{Environment.NewLine}({requiredOperation.Def} {requiredOperation.Op}).";

                this.Log.Error(message);

                // The splash is closed first, and the message box is then shown with no owner.
                this.NotificationScreen.Close();

                this.MessageBoxManager.Show(message, "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand, owner: null);

                return false;
            }

            return true;
        }

        private Operation DetermineOpenOperation()
        {
            string assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            // The comparison ignores case, so a.ASSAY-PROTOCOL still counts as a protocol. The
            // path must be non-null here, which ValidateAssayPackageFilePath ensures for every
            // caller on the load path.
            if (!assayPackageFilePath.EndsWith(".assay-protocol", StringComparison.OrdinalIgnoreCase))
            {
                return Operations.OpenResults;
            }

            return Operations.LaunchProtocol;
        }

        private bool ValidateProtocolApprovalFacts()
        {
            string assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            // On refusal the launch is logged at Info level, the splash is closed and the
            // not-approved message is shown.
            if (this.ElectronicSignatures.ValidateProtocolApproval(assayPackageFilePath, false))
            {
                return true;
            }

            this.Log.Info("The `" + assayPackageFilePath + "` file was not launched. The user can open approved protocols only.");

            this.NotificationScreen.Close();

            this.ElectronicSignatures.DisplayProtocolNotApprovedMessage();

            return false;
        }

        private void EvaluateLaunchState()
        {
            // Headless launches always exit afterwards, because NoAppWin forces Exit on.
            this.launchParams.Exit = this.launchParams.Exit || this.launchParams.NoAppWin;

            if (this.PackageContent.IsOpenedAsProtocol)
            {
                // For protocols, asking for a report format turns Calculate on.
                this.launchParams.Calculate = this.launchParams.Calculate || this.launchParams.ReportFormat != ReportFormat.None;
            }

            // Only .assay-results files continue past this point. For them, any raw import path
            // and the Calculate flag are cleared, each with its own notice; for example, a results
            // file launched with /calc ends with Calculate false.
            if (!this.ValidateFileOpenedForLookupPuroses())
            {
                return;
            }

            if (!string.IsNullOrEmpty(this.launchParams.RawDataFilePath))
            {
                this.launchParams.RawDataFilePath = string.Empty;

                this.DisplayNormalizedImportRaw_CommandLineArgument_NotSupportedNotification();
            }

            if (this.launchParams.Calculate)
            {
                this.launchParams.Calculate = false;

                this.DisplayNormalizedCalc_CommandLineArgument_NotSupportedNotification();
            }
        }

        private void DisplayNormalizedImportRaw_CommandLineArgument_NotSupportedNotification()
        {
            this.DisplayNormalizedCommandLineArgument_NotSupportedNotification(KnownNotifications.ImportRawCommandArgumentIgnored, "/import-raw");
        }

        private void DisplayNormalizedCalc_CommandLineArgument_NotSupportedNotification()
        {
            this.DisplayNormalizedCommandLineArgument_NotSupportedNotification(KnownNotifications.CalculationCommandArgumentIgnored, "/calc");
        }

        private void DisplayNormalizedCommandLineArgument_NotSupportedNotification(NotificationKind notificationKind, string commandLineArgumentKind)
        {
            // Builds one shared error text from the argument name, for example /calc command-line
            // argument is for use with assay-protocol file..., and shows it through SaamProvider.
            this.SaamProvider.Display(notificationKind, SaamMessageType.Error, true, true, "Unexpected command line argument." + Environment.NewLine + commandLineArgumentKind + " command-line argument is for use with assay-protocol file (not assay-results). The argument has been ignored.");
        }

        private bool ValidateFileOpenedForLookupPuroses()
        {
            var assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            // A null path yields false. Otherwise only an .assay-results extension, ignoring case,
            // yields true.
            if (assayPackageFilePath == null)
            {
                return false;
            }

            return StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(assayPackageFilePath), ".assay-results");
        }

        private void TrimFullPathCommandArgumentIfEmpty()
        {
            string assayPackageFilePath = this.launchParams.AssayPackageFilePath;

            if (string.IsNullOrEmpty(assayPackageFilePath))
            {
                return;
            }
            else if (!string.IsNullOrEmpty(Path.GetDirectoryName(assayPackageFilePath)))
            {
                return;
            }

            // Bare .assay-protocol names go under ProtocolsFolderPath and bare .assay-results
            // names go under ResultsFolderPath. Any other bare name is left as given.
            if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(assayPackageFilePath), ".assay-protocol"))
            {
                this.launchParams.AssayPackageFilePath = Path.Combine(this.AssayData.ProtocolsFolderPath, assayPackageFilePath);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(assayPackageFilePath), ".assay-results"))
            {
                this.launchParams.AssayPackageFilePath = Path.Combine(this.AssayData.ResultsFolderPath, assayPackageFilePath);
            }
        }

        private async Task<bool> LogInAuthenticatedUser(bool autoLogin)
        {
            // With security disabled no login is attempted and the launch proceeds.
            if (!this.SecurityManagerClient.IsEnabled)
            {
                return true;
            }

            // The splash window is passed using ?., so a null notification screen passes null
            // instead of throwing.
            if (await this.SecurityManagerClient.LogIn(this.NotificationScreen?.Window, autoLogin))
            {
                return true;
            }

            // Only a failed automatic login gets an explanation. An interactive login that returns
            // false simply ends the launch.
            if (autoLogin)
            {
                this.CrashReporter.ShowMessage("The autologin account is not available.", null);
            }

            return false;
        }

        #region ES Security code.

        private async Task<bool> RegisterPreAppInitClasses()
        {
            // A false result from Init(null, false) is logged as a warning, and LoadAsync then
            // returns Second before login.
            if (this.SecurityConfigurator.Init(null, false))
            {
                return true;
            }

            this.Log.Warn("Security configuration is not valid. The application will Shutdown.");

            return false;
        }
        #endregion

        #region AssayData initialization.
        private void ValidateAssayPackageFilePath()
        {
            if (string.IsNullOrEmpty(this.launchParams.AssayPackageFilePath))
            {
                // Each failure throws instead of returning, which aborts InitializePackage and
                // reaches LoadAsync's caller.
                throw new AnalysisInitializationException("This application requires an argument to start.");
            }

            // File.Exists runs through ProtectedFileOperations.Execute with false as its last
            // argument. EvaluateLaunchType passes true for the same call on the protocol path.
            if (!this.ProtectedFileOperations.Execute(File.Exists, this.launchParams.AssayPackageFilePath, false))
            {
                throw new AnalysisInitializationException($"Can't launch Analysis with {this.launchParams.AssayPackageFilePath} because it does not exist or is not accessible. This file may have been renamed, moved, or deleted.");
            }

            bool invalidAssayPackageFilePath = !ValidateAssayPackageFilePathLike(this.launchParams.AssayPackageFilePath);

            if (invalidAssayPackageFilePath)
            {
                throw new AnalysisInitializationException("The given file type is not supported.");
            }
        }

        private bool ValidateFileUserWantToOpenLookLike()
        {
            // Users who hold OpenFromOtherLocation skip the prefix test entirely.
            bool canOpenOutsideDataDir = this.SecurityManagerClient.CanPerformOperation(Operations.OpenFromOtherLocation, true, false);

            if (!canOpenOutsideDataDir)
            {
                // A null AssayPackageFilePath is treated as an empty path.
                var dataRoot = this.AssayData.DataRootFilePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // dataRoot always ends in exactly one separator, so C:\Data and C:\Data\ both
                // become C:\Data\. Then C:\Data\p.assay-protocol passes while
                // C:\DataOld\p.assay-protocol fails, and case is ignored.
                bool isOperatingWithinDataRootDir = (this.launchParams.AssayPackageFilePath ?? string.Empty).StartsWith(dataRoot, StringComparison.OrdinalIgnoreCase);

                if (!isOperatingWithinDataRootDir)
                {
                    // The log records the actual root path, while the message box shows only
                    // generic wording.
                    this.Log.Error($"You do not have permission to open an assay package located outside {this.AssayData.DataRootFilePath} .");

                    this.NotificationScreen.Close();

                    this.MessageBoxManager.Show("You do not have permission to open an assay package located outside your NormeRex data root folder.", "Forbidden Operation", MessageBoxButton.OK, MessageBoxImage.Hand, owner: null);

                    return false;
                }
            }

            return true;
        }

        private static bool ValidateAssayPackageFilePathLike(string assayPackageFilePath)
        {
            // Examples: a.assay-protocol and B.Assay-Results pass, and a.xml fails. A name with no
            // extension fails before the list is searched.
            string extension = Path.GetExtension(assayPackageFilePath);

            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }

            string[] knownExtensions = { ".assay-protocol", ".assay-results" };

            bool result = knownExtensions.Any(knownExtension => StringComparer.OrdinalIgnoreCase.Equals(knownExtension, extension));

            return result;
        }

        [HandleProcessCorruptedStateExceptions]
        private void InvokeProtocolWizard(WizardRequest launchRequest)
        {
            // The splash is closed before the wizard opens. EvaluateLaunchType always passes a
            // request, but a null one is also handled.
            this.NotificationScreen.Close();

            var result = this.ProtocolWizardDialog.Show(launchRequest?.ProtocolName, launchRequest != null ? launchRequest.ImportRawFiles : null);

            // A protocol chosen in the wizard is launched only if the wizard succeeded, asked for
            // a launch, the user may launch protocols, and the protocol is approved. A false
            // permission check ends the method with nothing further done here.
            if (result.IsSuccess)
            {
                if (result.ShouldLaunchProtocol)
                {
                    if (this.SecurityManagerClient.CanPerformOperation(Operations.LaunchProtocol, true, false))
                    {
                        if (!this.ElectronicSignatures.ValidateProtocolApproval(result.ProtocolPath, true))
                        {
                            return;
                        }
                        // The wizard's chosen path and arguments are forwarded as given.
                        // EvaluateLaunchType returns First whether or not this launch happens.
                        this.PackageEditors.LaunchAssayPackage(result.ProtocolPath, result.LaunchArgs);
                    }
                }
            }
        }
        #endregion

        #region Window loading.
        private void ConfigureMainWindow()
        {
            try
            {
                // Registered only if absent, so that the MainWindow property can resolve it. Every
                // later use in this class goes through that property.
                if (!this.container.IsRegistered<MainWindow2>())
                {
                    this.container.RegisterSingleton<MainWindow2>();
                }

                this.SecurityManagerClient.Register(this.MainWindow);

                // A start tab given on the command line is applied here, and
                // SelectFinallyVisibleTab later leaves it alone.
                if (this.launchParams.InitialTab.HasValue)
                {
                    this.VersionViewModel.SelectedSectionIndex = this.launchParams.InitialTab.Value;
                }

                this.MainWindow.DataContext = this.VersionViewModel;

                // The window starts topmost unless NoTopmost is set. InitializeAndLoadUi clears
                // Topmost after activating the window.
                this.MainWindow.Topmost = !this.launchParams.NoTopmost;
            }
            catch (Exception e)
            {
                this.Log.Error("ConfigureMainWindow has thrown an error.", e);

                throw;
            }
        }

        private async void InitializeAndLoadUi(bool importsSucceeded)
        {
            // Runs from the Loaded event. It maps IMainWindow to MainWindow2 if nothing else
            // registered it, prepares the view-model, brings the window forward, closes the
            // splash, syncs the panel and picks the tab, and only then waits for idle before
            // calculating.
            if (!this.container.IsRegistered<IMainWindow>())
            {
                this.container.RegisterSingleton<IMainWindow, MainWindow2>();
            }

            this.VersionViewModel.UpdatePackagePersistence();

            this.VersionViewModel.CheckLicenseAndNotify();

            this.MainWindow.Activate();
            this.MainWindow.Topmost = false;

            #region Close splash screen.
            // The splash stays open until the window is activated, so the screen is never left
            // without a visible window.
            this.NotificationScreen.Close();
            #endregion

            this.MainWindow.SyncPropertiesPanelState();

            this.SelectFinallyVisibleTab(null);

            // Yields until the dispatcher reaches ApplicationIdle, so the calculation starts only
            // after work queued at higher priorities, including rendering, has run.
            await this.WaitApplicationIdle();

            // Failed imports skip the calculation and count as done. Shutdown is requested when
            // the calculation failed (its crash already reported) or Exit is set. For example,
            // imports ok, calculation ok and no Exit leave the window open.
            bool calculationDone = !importsSucceeded || this.DoMinimalCalculationLogUnhandled();

            if (calculationDone && !this.launchParams.Exit)
            {
                return;
            }

            await this.MainWindow.RequestShutdownAsync();
        }

        private Task WaitApplicationIdle()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // The task completes from a callback queued at ApplicationIdle priority, which is one
            // of WPF's lowest dispatcher priorities.
            this.MainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                tcs.SetResult(true);
            }), DispatcherPriority.ApplicationIdle);

            return tcs.Task;
        }
        #endregion

        private bool DoMinimalCalculationLogUnhandled()
        {
            try
            {
                this.DoMinimalCalculation(false);
                return true;
            }
            catch (Exception e)
            {
                // The exception is reported and swallowed. Returning false makes
                // InitializeAndLoadUi request shutdown.
                this.CrashReporter.ReportCrash(e);
                return false;
            }
        }

        /// <summary>
        /// Performs the launch calculation and the related export and print operations.
        /// </summary>
        private void DoMinimalCalculation(bool suppressMessages)
        {
            // Stays null and is written back after the calculation, so the NoSaveProtocolOnCalc
            // override applies to this calculation only.
            bool? saveChangesToProtocolOverride = null;

            if (this.ShouldPerformCalculate(suppressMessages))
            {
                // suppressMessages is true on the headless path and false in the window path.
                // Headless shows progress on the splash, while in the window a results package is
                // marked edited.
                if (suppressMessages)
                {
                    this.NotificationScreen.UpdateMessage("Calculating...");
                }
                else if (!this.PackageContent.IsOpenedAsProtocol)
                {
                    this.VersionViewModel?.MarkEdited();
                }

                // Current version settings are pushed only when the hub holds no unsaved changes.
                if (!this.ProtocolDataHub.State.HasChanges)
                {
                    this.ProtocolDataHub.PushCurrentVersionSettings(false, true);
                }

                if (this.launchParams.NoSaveProtocolOnCalc)
                {
                    this.ProtocolDataHub.SaveChangesToProtocolOverride = false;
                }

                // Calculate is asked to show messages only in the window path. Its return value is
                // stored as cancelled and controls the results refresh.
                bool cancelled = this.CalculationRunner.Calculate(!suppressMessages);
                this.ProtocolDataHub.SaveChangesToProtocolOverride = saveChangesToProtocolOverride;

                if (!cancelled && !suppressMessages)
                {
                    this.VersionViewModel?.RefreshResultsView();
                }
            }

            // Export and print are attempted after this step even when no calculation was
            // performed; they are governed by their own checks.
            this.DoTransactionalCalculateOperations(suppressMessages);
        }

        private bool ShouldPerformCalculate(bool suppressMessages)
        { 
            // && binds tighter than ||. A results package whose NUV exists, or any launch with
            // Calculate set, qualifies; permission and authorship must then also pass.
            if (!this.PackageContent.IsOpenedAsProtocol && this.PackageContent.Results.NUV.Exists || this.launchParams.Calculate)
            {
                if (this.CanPerformCalculate(suppressMessages))
                {
                    bool resultsCalcAllowed = this.PerformAuthoredOperationIfRequired(AuthoredOperation.Calculate, suppressMessages);

                    return resultsCalcAllowed;
                }
            }

            return false;
        }

        private bool CanPerformCalculate(bool suppressMessages)
        {
            // The warning is always logged. The notification is shown only in the window path.
            if (!this.SecurityManagerClient.CanPerformOperation(Operations.Calculate, true, false))
            {
                string warnMessage = $"You do not have permission to perform this operation{Environment.NewLine}({Operations.Calculate.Def} {Operations.Calculate.Op}).";

                this.Log.Warn(warnMessage);

                if (!suppressMessages)
                {
                    this.SaamProvider.Display(KnownNotifications.CanNotPerformCalculate, SaamMessageType.Error, true, false, warnMessage);
                }

                return false;
            }

            return true;
        }

        private void DoTransactionalCalculateOperations(bool suppressMessages)
        {
            // Export and print need an existing latest result, a NUV reported as not existing, and
            // a report file present on disk.
            if (!this.ShouldCloseSplashAtTimeOfCalc())
            {
                return;
            }

            this.HandlePreconfiguredOutputExport(suppressMessages);

            this.HandlePreconfiguredPrint(suppressMessages);
        }

        private bool ShouldCloseSplashAtTimeOfCalc()
        {
            IAssayPackageResults results = this.PackageContent.Results;

            // NUV?.Exists == false is false when NUV is null, so a missing NUV object also blocks
            // export and print. File.Exists then checks the actual report file.
            if (results?.Latest?.Exists == true)
            {
                if (results.NUV?.Exists == false)
                {
                    string filePath = this.PackageContent.Results.Latest.ReportFilePath;

                    bool exists = File.Exists(filePath);

                    return exists;
                }
            }

            return false;
        }

        private void HandlePreconfiguredOutputExport(bool suppressMessages)
        {
            bool shouldPerformExport = this.ShouldExportReport(suppressMessages);

            if (!shouldPerformExport)
            {
                return;
            }

            this.NotificationScreen.UpdateMessage("Exporting...");

            // The latest result's report file is passed on as the XML source for the report
            // export.
            string reportFilePath = this.PackageContent.Results.Latest.ReportFilePath;

            this.ExportReportAndPrint(reportPath: reportFilePath, suppressMessages);
        }

        private void HandlePreconfiguredPrint(bool suppressMessages)
        {
            if (!this.ShouldExportSomethingWhenCalc(suppressMessages))
            {
                return;
            }

            this.NotificationScreen.UpdateMessage("Printing...");

            // Prints through the hub, passing whether the package was opened as a protocol and the
            // message flag.
            this.ProtocolDataHub.PerformAutomaticPrintOnCalculation(this.PackageContent.IsOpenedAsProtocol, true, suppressMessages);
        }

        private bool ShouldExportReport(bool suppressMessages)
        {
            // Either a report format from the command line or the request to run all configured
            // exports enables this step. Authorship is checked only after that.
            bool launchParamsContainCommandQuery = this.launchParams.ReportFormat != ReportFormat.None;

            bool exportRequestIsSatisfactory = this.launchParams.PerformAllExistingExports;

            if (!(launchParamsContainCommandQuery || exportRequestIsSatisfactory))
            {
                return false;
            }

            bool authorizedForOperation = this.PerformAuthoredOperationIfRequired(AuthoredOperation.Export, suppressMessages);

            return authorizedForOperation;
        }

        private bool ShouldExportSomethingWhenCalc(bool suppressMessages)
        {
            // Only the Print launch flag leads to printing, and it is also subject to the
            // authorship check.
            if (this.launchParams.Print)
            {
                bool authorizedForOperation = this.PerformAuthoredOperationIfRequired(AuthoredOperation.Print, suppressMessages);

                return authorizedForOperation;
            }

            return false;
        }

        private bool PerformAuthoredOperationIfRequired(AuthoredOperation kind, bool suppressMessages)
        {
            // Users who are authenticated or hold results-authorship permission pass. Others see a
            // message unless messages are suppressed, and the operation is skipped.
            var authenticatedOrHasNecessaryPermission = this.ElectronicSignatures.GetIsAuthenticatedOrHasResultsAuthorshipPermission(kind);

            if (authenticatedOrHasNecessaryPermission)
            {
                return true;
            }

            if (!suppressMessages)
            {
                this.ElectronicSignatures.DisplayForbiddenAutoLoginOperationMessage(kind);
            }

            return false;
        }

        private void ExportReportAndPrint(string reportPath, bool suppressMessages)
        {
            // Configured automatic exports run first, then the command-line report export.
            this.HandleNormalCsvXsltOperations(suppressMessages);

            this.ExportAndOpenCalculatedReport(reportXmlPath: reportPath, suppressMessages);
        }

        private void HandleNormalCsvXsltOperations(bool suppressMessages)
        {
            // Runs only when PerformAllExistingExports is set. Messages are suppressed on the
            // headless path.
            if (!this.launchParams.PerformAllExistingExports)
            {
                return;
            }

            this.ProtocolDataHub.PerformAutomaticExportOnCalculation(suppressMessages, true);
        }

        /// <summary>
        /// Creates the ResultsExport from the launch parameters and exports and opens the calculated report.
        /// </summary>
        private void ExportAndOpenCalculatedReport(string reportXmlPath, bool suppressMessages)
        {
            if (this.launchParams.ReportFormat == ReportFormat.None)
            {
                return;
            }

            // Gates, in order: a report format is set, the user may run that format's operation,
            // the results are signed, and for XML or XSLT the CustomExport license feature is
            // present. Any failure ends the export without an error.
            bool isExportAllowed = true;

            if (!this.ValidateExportFormatRequestLike())
            {
                return;
            }

            // The signature report decides what happens next. IsSigned false stops the export, and
            // ShouldSaveDocument saves the signed results using its ShouldUnlockDocument flag.
            var signatureReport = this.ElectronicSignatures.ResolveResultsAuthorshipPermission(this.PackageContent.GetResultsSignaturesPath(), AuthoredOperation.Export, this.ProtectedFileOperations.IsReadOnly(this.PackageContent.OriginalResultsPath), suppressMessages);

            if (!signatureReport.IsSigned)
            {
                return;
            }

            if (signatureReport.ShouldSaveDocument)
            {
                this.ProtocolDataHub.CalcSaveSignedResultsAndNotify(signatureReport.ShouldUnlockDocument, suppressMessages);
            }

            // Xml/Xslt report limitation:

            if (this.launchParams.ReportFormat == ReportFormat.XML || this.launchParams.ReportFormat == ReportFormat.XSLT)
            {
                // Without CustomExport the upgrade prompt is shown and isExportAllowed becomes
                // false. Other formats keep it true.
                bool validatedByLicenseFeature = this.LicenseValidator.HasFeature(Features.CustomExport);

                if (!validatedByLicenseFeature)
                {
                    this.DisplayFeatureValidationErrorNotification();
                }

                isExportAllowed = validatedByLicenseFeature;
            }

            if (!isExportAllowed)
            {
                return;
            }

            #region Sanity assertions.
            // The format is already known not to be None here, so this check in practice catches
            // an empty report path, logging both values.
            if (this.launchParams.ReportFormat == ReportFormat.None || string.IsNullOrEmpty(reportXmlPath))
            {
                this.Log.Error("ExportAndOpenCalculatedReport was called with invalid arguments: " + $"(format: {this.launchParams.ReportFormat}, xmlReportPath: {reportXmlPath})");

                return;
            }
            #endregion

            ExportRequest exportContent = this.PrepareExportContentForCalculationExport(reportXmlPath);

            // The export runs inside a using block of a ProcessWideMutex named ReportCreating.
            using (new ProcessWideMutex(-1, "ReportCreating"))
            {
                // Perform export.

                this.Reporting.ExportReport(exportContent);
            }
        }

        private ExportRequest PrepareExportContentForCalculationExport(string reportXmlPath)
        {
            // Passed as the results-path argument of ExportRequest. The other positional flags are
            // passed as given.
            const string EMPTY_RESULTS_PATH = "";

            ResultsExport resultsExport = new ResultsExport
            {
                #region Xsl, xslt file generating / custom spreadsheet exports information.

                XsltOptions = new ResultsExportXsltOptions()
                {
                    XsltLocation = ResultsExportXsltOptionsXsltLocation.Custom,

                    XsltCustomLocation = this.launchParams.XsltFilePath,

                    XsltExtention = this.launchParams.XsltOutputExtension
                },

                #endregion
            };

            // Destination order: a configured results export with the same target type, then the
            // file name from the results naming config placed in the default reports folder, then
            // a newly created report path.
            var exportTarget = this.TryGetCsvSpreadsheetExportTarget(this.launchParams.ReportFormat) ?? this.RetrieveXmlHtmlTxtReportTarget() ?? this.Reporting.CreateReportFilePath();

            resultsExport.Destination = exportTarget;

            // Convert maps the launch ReportFormat to an export target type.
            // TryGetCsvSpreadsheetExportTarget compares configured exports against the same
            // mapping.
            resultsExport.TargetType = this.launchParams.ReportFormat.Convert();

            // The report is opened after export unless ReportNoLaunch is set.
            resultsExport.OpenReport = !this.launchParams.ReportNoLaunch;

            resultsExport.AppendNumberToFileName = true;

            ExportRequest exportContent = new ExportRequest(resultsExport, EMPTY_RESULTS_PATH, reportXmlPath, true, false, default(ReportTargetType), false);

            return exportContent;
        }

        private FilePath TryGetCsvSpreadsheetExportTarget(ReportFormat launchReportFormat)
        {
            // ToList reads the path list once. A null or empty list returns null, so the caller
            // falls back to the next target source.
            var mergedExports = this.AssayPackageExports.GetResultsExportConfigPaths()?.ToList();

            if (mergedExports is null || !mergedExports.Any())
            {
                return null;
            }

            // Select and FirstOrDefault are lazy, so configs are deserialized one at a time until
            // the first whose TargetType matches; later files are never read. A match without a
            // Destination also yields null.
            var resultsExportRequest = mergedExports.Select(ModelSerializer.DeserializeFile<ResultsExport>).FirstOrDefault(iterator => iterator.TargetType.Equals(launchReportFormat.Convert()));

            return resultsExportRequest?.Destination;
        }

        private FilePath RetrieveXmlHtmlTxtReportTarget()
        {
            // Looks for a config whose file name is ResultsNaming.filepath.xml, ignoring case. The
            // folder comes from the default reports macro path, and only the FileName is taken
            // from that config.
            var resultsNamingConfigPath = this.AssayPackageExports.GetFilePathConfigPaths()?.FirstOrDefault(path =>
                Path.GetFileName(path).EqualsIgnoreCase("ResultsNaming.filepath.xml"));

            if (string.IsNullOrEmpty(resultsNamingConfigPath))
            {
                return null;
            }

            var defaultExportTargetPath = this.TargetPathManager.GetDefaultReportsFilePathMacro();

            var filePath = ModelSerializer.DeserializeFile<FilePath>(resultsNamingConfigPath);

            defaultExportTargetPath.FileName = filePath.FileName;

            return defaultExportTargetPath;
        }

        private bool ValidateExportFormatRequestLike()
        {
            // Each report format maps to its own operation, which is checked against the security
            // client. A refusal is only logged as a warning and shows no dialog.
            Operation requiredOperation = this.launchParams.ReportFormat.GetOperation();

            bool validatedGoAhead = this.SecurityManagerClient.CanPerformOperation(requiredOperation, true, false);

            if (!validatedGoAhead)
            {
                string warnMessage = $"You do not have permission to perform this operation{Environment.NewLine}({requiredOperation.Def} {requiredOperation.Op}).";

                this.Log.Warn(warnMessage);
            }

            return validatedGoAhead;
        }

        private void DisplayFeatureValidationErrorNotification()
        {
            var dialogResult = this.MessageBoxManager.Show("The protocol contains a custom export setting. Your software license does not support this feature. Upgrade your license to enable this feature.", "Export", MessageBoxButton.OKCancel, MessageBoxImage.None, owner: null);

            // OK opens the license page. With either answer the export is still skipped.
            if (dialogResult == MessageBoxResult.OK)
            {
                this.LicenseValidator.DisplayUpdateLicensePage();
            }
        }

        #region Plug-in services registration.

        private void RegisterScriptingApis(IDependencyContainer container)
        {
            this.Log.Debug("Registering scripting APIs...");

            // Both singletons are registered during InitializeLaunch, after the package content
            // and before event scripting.
            container.RegisterSingleton<IScriptFolderData, AnalysisScriptFolderData>();
            container.RegisterSingleton<IEventParametersSource, AnalysisEventParametersSource>();
        }

        private void RegisterEventScripting(IDependencyContainer container)
        {
            this.Log.Debug("Initializing event scripting...");

            // The factory captures this launcher. The ExecuteScripts permission is checked inside
            // the delegate, so it is read whenever the container invokes the factory, not when the
            // factory is registered.
            container.RegisterFactory<EventScriptingManager>(delegate(IDependencyContainer dependencyContainer)
            {
                return new EventScriptingManager(
                    dependencyContainer, this.SecurityManagerClient.CanPerformOperation(Operations.ExecuteScripts, false, false), true);
            });
        }
        #endregion

        #region Additional instructions

        /// <summary>
        /// Keeps the start tab the command line gives; otherwise selects the report tab if present, otherwise the
        /// first tab.
        /// </summary>
        private void SelectFinallyVisibleTab(string source)
        {
            // A tab chosen on the command line wins, since ConfigureMainWindow has already applied
            // it.
            if (this.launchParams.InitialTab.HasValue)
            {
                return;
            }

            const int DEFAULT_TAB_INDEX = 0;

            const string TAB_TITLE = "Report";

            // Matches CustomName against Report with case-sensitive string equality. For example,
            // sections Setup, Data, Report select index 2, and no section named Report selects
            // index 0.
            int index = NormeRex.Common.CollectionExtensions.IndexOf(this.VersionViewModel.Sections, iterator => iterator.CustomName == TAB_TITLE);

            this.VersionViewModel.SelectedSectionIndex = index == -1 ? DEFAULT_TAB_INDEX : index;
        }
        #endregion

        #region Helper stuffs.

        /// <summary>
        /// Immutable pair passed from EvaluateLaunchType to InvokeProtocolWizard: the proposed
        /// protocol name (null when no package path was given) and the raw measurement files to
        /// import.
        /// </summary>
        private class WizardRequest
        {
            private readonly string protocolName;
            private readonly string[] importRawFiles;

            public WizardRequest(string protocolName = null, string[] importRawFiles = null)
            {
                this.protocolName = protocolName;
                this.importRawFiles = importRawFiles;
            }

            public string ProtocolName => protocolName;

            /// <summary>
            /// Gets measurement file paths, optional.
            /// </summary>
            public string[] ImportRawFiles => importRawFiles;
        }
        #endregion
    }
}
