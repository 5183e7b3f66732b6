/*
 * Holds the state and commands behind an analysis window over an assay package. The constructor
 * pulls its collaborators out of a dependency container, builds relay commands, and subscribes to
 * scripting, permission, license, SAAM-message and custom-name sources. It then reads the package
 * to decide whether to start in results or protocol mode. Most services are not kept in fields but
 * resolved again from the container each time their property is read, so the container field has
 * to be set before any of them is used. The Mode property is the hub for switching the export
 * target: setting it can start the template watcher, refreshes save state and re-announces every
 * mode-dependent binding.
 */
using System.Collections.ObjectModel;
using System.Linq;
using NormeRex.Desktop.Analysis.ViewModels;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Controls.LogsPanel;
using NormeRex.Desktop.Shared;
using NormeRex.Scripting.Ui.ViewModels;

namespace ImportWizard
{
    internal sealed partial class AnalysisViewModel : GalaSoft.MvvmLight.ViewModelBase, NormeRex.PlugIns.IObserver<NormeRex.Desktop.Analysis.Helpers.ICustomNames>, System.IDisposable
    {
        private const int MaxVisibleVersions = 5;
        private NormeRex.Data.ConfigParameters configParameters;
        /// <summary>
        /// Composite format text for the save-to-library question; its single placeholder {0}
        /// receives the version number of the last calculated results offered by the "No" choice.
        /// </summary>
        private const string SaveToLibraryPrompt = "There are changes to the settings that have not yet been calculated. Would you like to calculate new results before saving the curve to library? Please select:\r\n\r\nYes - to calculate new results before saving the curve.\r\nNo - to save the curve from the last calculated results (Version {0}).\r\nCancel - to close Save to Library dialog.";
        private readonly NormeRex.PlugIns.IDependencyContainer dependencyContainer;
        private readonly NormeRex.Desktop.Analysis.Core.AssayProtocolDataHub dataHub;
        private readonly NormeRex.Desktop.Analysis.Package.PackageContent package;
        private readonly NormeRex.PlugIns.IAnalysisSaamService analysisSaamService;
        private ExportTarget mode;
        private bool isMtaConfigValid;
        private string reportFilePath;
        private bool isCalculationPending;
        private bool isReadyToCalculate;
        private bool isResultsSaved;
        private bool isEditedOverride;
        /// <summary>
        /// The factory is the container's Resolve method, so the license view model is only created
        /// the first time Value is read, not when this view model is built.
        /// </summary>
        private readonly System.Lazy<NormeRex.Desktop.Controls.LicenseManagementViewModel> licenseViewModelLazy;
        private readonly bool isSecurityEnabled;
        private readonly SecurityManagerViewModel securityManager;
        private System.Windows.Media.ImageSource assayLogo;
        private readonly System.Collections.Generic.IReadOnlyList<NormeRex.Desktop.Controls.Ribbon.RibbonButtonViewModelBase> ribbonButtons;
        private VersionItemViewModel activeVersion;
        private readonly ObservableCollection<VersionItemViewModel> versions;
        private VersionItemViewModel latestVersion;
        private VersionItemViewModel selectedVersion;
        private bool isSaveEnabled;
        private bool isExportEnabled;
        private readonly FilePathViewModel protocolFile;
        private readonly FilePathViewModel resultsFile;
        private string customGroupName;
        private string customButtonName;
        private readonly SaamNotificationsViewModel reportOptions;
        private readonly AutoCommandsViewModel autoCommands;
        private bool isBusy;
        private readonly bool hasLicenseFeature;
        private readonly bool canViewScripts;
        private bool isDirty;
        private bool isCalculating;
        private readonly NormeRex.PlugIns.PropertyGrid.IExternalContext propertyEditorContext;
        private bool isPermissionChecked;
        private bool isMatrixXmlFrozen;
        private string lastSavedPath;
        private System.Collections.Generic.IEnumerable<string> customMatrixNames;
        private int selectedIndex;
        private FlaggingViewModel flagViewModel;
        /// <summary>
        /// Keyed by assay section id, so each id can map to at most one section view model; adding
        /// an existing id through the indexer replaces the entry, while Add would throw.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<NormeRex.Data.Xml.assaySectionID, AssaySectionViewModel> sectionsById;
        private readonly ObservableCollection<AssaySectionViewModel> activeSections;
        private AssaySectionViewModel selectedSection;
        private Container2 activeLayout;
        private readonly NormeRex.DelayOperationEngine delayEngine;
        private string selectedEventName;
        private EventScriptingViewModel scriptingViewModel;
        private string savePath;
        private string protocolPath;
        private string resultsPath;
        private bool isSigningInProgress;
        private readonly AnalysisLogsPanelViewModel logsPanel;
        /// <summary>
        /// Each command field is assigned exactly once in the constructor, and that is where the
        /// method it executes and any CanExecute check are chosen.
        /// </summary>
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand calculateCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand saveCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand saveProtocolAsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand saveResultsAsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand exportProtocolCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand signProtocolCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand signResultsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand exportReportCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand toggleLogsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand refreshCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand switchToResultsCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand switchToProtocolCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand closeCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand calculateSelectedCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand calculateAllCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand applyVersionCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand saveToLibraryCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand revertCommand;
        private readonly GalaSoft.MvvmLight.CommandWpf.RelayCommand openReportCommand;
        /// <summary>
        /// Plain delegate fields; each stays null until a handler is combined into it, so anything
        /// invoking them has to allow for null.
        /// </summary>
        private System.EventHandler calculationRequested;
        private System.EventHandler resultsSaved;
        private System.EventHandler protocolChanged;
        private System.EventHandler<ModeChangedEventArgs> versionSelected;
        private System.EventHandler modeChanged;
        private System.EventHandler closed;
        /// <summary>
        /// Format text with two placeholders: {0} is the last calculated version number and {1} is
        /// the operation the user is about to perform on those results.
        /// </summary>
        private const string NoCalculatePermissionMessage = "There are changes to the settings that have not yet been calculated. You do not have permission to perform calculate operation.\r\nPress OK to {1} the last calculated results(version {0}).";
        /// <summary>
        /// Three placeholders: {0} is the last calculated version, {1} names the pending operation
        /// in the question, and {2} is the same operation used inside the Yes and No lines.
        /// </summary>
        private const string SaveOrCalculateMessage = "There are changes to the settings that have not yet been calculated. Would you like to calculate new results before {1}? Please select:\r\n\r\nYes - to calculate and {2} the newest results.\r\nNo - to {2} the last calculated results (Version {0}).\r\nCancel - to cancel the operation.";
        /// <summary>
        /// Token returned by subscribing this instance to the custom-names observable; holding it
        /// is what lets that subscription be ended later.
        /// </summary>
        private readonly System.IDisposable dataHubSubscription;

        /// <summary>
        /// Builds the view model from the container and leaves it in either results or protocol
        /// mode depending on whether the package already carries results.
        /// </summary>
        public AnalysisViewModel(NormeRex.PlugIns.IDependencyContainer container)
        {
            // These two flags start true; every other bool field keeps the default false until
            // something sets it.
            isMtaConfigValid = true;
            isReadyToCalculate = true;
            versions = new ObservableCollection<VersionItemViewModel>();
            protocolFile = new FilePathViewModel();
            resultsFile = new FilePathViewModel();
            sectionsById = new System.Collections.Generic.Dictionary<NormeRex.Data.Xml.assaySectionID, AssaySectionViewModel>();
            activeSections = new ObservableCollection<AssaySectionViewModel>();
            // The collections and the delay engine are created before the null check, so they
            // exist even in the case where the constructor then throws for a null container.
            delayEngine = new NormeRex.DelayOperationEngine(200d);
            if (container == null)
            {
                throw new System.ArgumentNullException("container");
            }

            // Must be assigned before any use of the Container property below, because that
            // property just returns this field; the dataHub line uses the parameter directly,
            // later lines go through the property.
            dependencyContainer = container;
            dataHub = container.Resolve<NormeRex.Desktop.Analysis.Core.AssayProtocolDataHub>();
            package = Container.Resolve<NormeRex.Desktop.Analysis.Package.PackageContent>();
            reportOptions = Container.Resolve<SaamNotificationsViewModel>();
            // Assigned through the ScriptingModel property, and its edit and event-selection
            // notifications are hooked immediately so scripting changes reach this view model.
            ScriptingModel = Container.Resolve<EventScriptingViewModel>();
            ScriptingModel.EventEdited += OnEventEdited;
            ScriptingModel.EventSelectionChanged += OnEventTypeChanged;
            // Passing the method group defers the Resolve call until the lazy value is first
            // requested.
            licenseViewModelLazy = new System.Lazy<NormeRex.Desktop.Controls.LicenseManagementViewModel>(container.Resolve<NormeRex.Desktop.Controls.LicenseManagementViewModel>);
            analysisSaamService = container.Resolve<NormeRex.PlugIns.IAnalysisSaamService>();
            propertyEditorContext = container.Resolve<NormeRex.Desktop.Analysis.PropertyEditorExternalContext>();
            logsPanel = container.Resolve<AnalysisLogsPanelViewModel>();
            // Copied once at construction; a later change to DataHub.Analysis.IsLogSupported is
            // not picked up by this line.
            IsLogSupported = DataHub.Analysis.IsLogSupported;
            ribbonButtons = CreateQualityControlButtons();
            autoCommands = Container.Resolve<AutoCommandsViewModel>();
            // These commands have no CanExecute delegate, so they always report themselves
            // executable; the false argument is MvvmLight's keepTargetAlive, meaning the handler
            // is held through a weak reference.
            calculateCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(CopyVersionInfo, false);
            saveCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(CopyAssayName, false);
            saveProtocolAsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowSettingsDialog, false);
            saveResultsAsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExecuteSaveCommand, false);
            exportProtocolCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(SaveResultsToFile, false);
            signProtocolCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(SaveProtocolToFile, false);
            signResultsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExecuteSaveResults, false);
            exportReportCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowFontPicker, false);
            toggleLogsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(PurgeVersions, false);
            refreshCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(RollbackVersions, false);
            switchToResultsCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(RunCustomEvent, false);
            switchToProtocolCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(OpenReport, false);
            closeCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(CopyReportPath, false);
            revertCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ShowImportWizard, false);
            openReportCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ExportFromResultsContext, false);
            // The next four commands pair a handler with a CanExecute check; the buttons bound to
            // them are disabled whenever that method returns false.
            calculateSelectedCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(SignProtocol, new System.Func<bool>(IsElectronicSignaturesEnabled), false);
            calculateAllCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(SignResults, new System.Func<bool>(IsElectronicSignaturesEnabled), false);
            applyVersionCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ViewProtocolSignatures, new System.Func<bool>(GetCanViewProtocolSignatures), false);
            saveToLibraryCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(ViewResultsSignatures, new System.Func<bool>(GetCanViewResultsSignatures), false);
            // Group and button captions come from local settings at construction time.
            CustomGroupName = LocalSettingsProvider.CustomGroupTitle;
            CustomButtonName = LocalSettingsProvider.CustomButtonTitle;
            // Data hub subscription is set up before configuration parameters and sections are
            // applied from the hub below.
            SubscribeToDataHub();
            // Each time the delay engine elapses it runs SaveNotes.
            delayEngine.Elapsed += SaveNotes;
            // A permissions change re-raises the properties derived from permissions; the SAAM
            // service can push messages that are shown through ShowSaamNotification.
            Permissions.PermissionsChanged += RaiseDerivedPropertiesChanged;
            AnalysisSaamService.PluginSaamMessageRequested += ShowSaamNotification;
            // Subscribe(this) is accepted because this class implements IObserver of ICustomNames.
            dataHubSubscription = Container.Resolve<NormeRex.PlugIns.IObservable<NormeRex.Desktop.Analysis.Helpers.ICustomNames>>().Subscribe(this);
            ApplyConfigParameters(DataHub.Parameters);
            TransformEditorMatrixNames = DataHub.Layout.ActiveContainerCollection.CustomMatrixNames;
            AppendAllSections();
            // A package with results opens in results mode using the original results path;
            // otherwise it opens in protocol mode with the original protocol path.
            if (Package.Results != null)
            {
                ResultsFile.FullPath = Package.OriginalResultsPath;
                Mode = ExportTarget.Results;
                var latest = Package.Results.Latest;
                if (latest != null)
                {
                    // The report is loaded only when there is a latest results version and NUV
                    // does not exist; if there are results but no latest version, no report is
                    // loaded here.
                    if (!Package.Results.NUV.Exists)
                    {
                        LoadReport(latest.ReportFilePath, latest.ReportSideFilePaths);
                    }
                }
            }
            else
            {
                ProtocolFile.FullPath = Package.OriginalProtocolPath;
                Mode = ExportTarget.Protocol;
            }

            // Popups from the data hub are allowed only once the mode and sections have been set
            // up.
            DataHub.IsPopupAllowed = true;
            LoadLogoImage(Package.Protocol.AssayLogo);
            // Runs after Mode has been set, so versions are refreshed against the chosen export
            // target.
            RefreshVersions(false);
            ShowLicenseExpiration();
            LicenseDetails.LicenseUpdated += OnLicenseUpdated;
            FlagViewModel = container.Resolve<FlaggingViewModel>();
            // These readonly flags are computed after Mode was assigned, so while the Mode setter
            // raised its notifications above they still read as false.
            hasLicenseFeature = LicenseValidator.HasFeature(NormeRex.PlugIns.Licensing.Features.Pro);
            // The && short-circuits, so the security check for viewing scripts is not run at all
            // when developer tools are hidden.
            canViewScripts = IsDeveloperToolsVisible && Security.CanPerformOperation(NormeRex.Desktop.Security.Operations.ViewScripts, false, false);
            isSecurityEnabled = Security.IsEnabled;
            securityManager = new SecurityManagerViewModel(Security);
            // Signature state is refreshed last, after security and flagging have been resolved.
            RefreshSignatureState();
        }

        /// <summary>
        /// Every service property below goes through this getter, so all of them depend on
        /// dependencyContainer having been assigned.
        /// </summary>
        private NormeRex.PlugIns.IDependencyContainer Container
        {
            get
            {
                return this.dependencyContainer;
            }
        }

        public NormeRex.Desktop.Analysis.Core.AssayProtocolDataHub DataHub => this.dataHub;

        private NormeRex.Desktop.Analysis.Package.PackageContent Package => this.package;

        private NormeRex.PlugIns.IAnalysisSaamService AnalysisSaamService => this.analysisSaamService;

        /// <summary>
        /// Resolved from the container on every read rather than cached in a field; the same holds
        /// for the other expression-bodied service properties in this class.
        /// </summary>
        private NormeRex.Desktop.Security.ISecurityManagerClient Security => this.Container.Resolve<NormeRex.Desktop.Security.ISecurityManagerClient>();

        private NormeRex.PlugIns.Signatures.IElectronicSignatures ElectronicSignatures => this.Container.Resolve<NormeRex.PlugIns.Signatures.IElectronicSignatures>();

        private NormeRex.PlugIns.IO.IProtectedFileOperations FileOperations => this.Container.Resolve<NormeRex.PlugIns.IO.IProtectedFileOperations>();

        private NormeRex.PlugIns.Notifications.INotificationService PopupNotificationService => this.Container.Resolve<NormeRex.PlugIns.Notifications.INotificationService>();

        private NormeRex.PlugIns.Configuration.IAssayData AssayData => this.Container.Resolve<NormeRex.PlugIns.Configuration.IAssayData>();

        private NormeRex.PlugIns.Saam.ISaamProvider SaamProvider => this.Container.Resolve<NormeRex.PlugIns.Saam.ISaamProvider>();

        private NormeRex.PlugIns.Configuration.ILocalSettingsProvider LocalSettingsProvider
        {
            get
            {
                return this.Container.Resolve<NormeRex.PlugIns.Configuration.ILocalSettingsProvider>();
            }
        }

        private NormeRex.Common.Desktop.IProgressNotification ProgressNotification => this.Container.Resolve<NormeRex.Common.Desktop.IProgressNotification>();

        private NormeRex.PlugIns.Desktop.IMessageBoxManager MessageBoxManager => this.Container.Resolve<NormeRex.PlugIns.Desktop.IMessageBoxManager>();

        private NormeRex.PlugIns.Licensing.ILicenseValidator LicenseValidator => this.Container.Resolve<NormeRex.PlugIns.Licensing.ILicenseValidator>();

        private NormeRex.PlugIns.Interfaces.IProtocolOperationsPermissions Permissions => this.Container.Resolve<NormeRex.PlugIns.Interfaces.IProtocolOperationsPermissions>();

        private CalculationRunner Calculator
        {
            get
            {
                return this.Container.Resolve<CalculationRunner>();
            }
        }

        private MainWindow2 Owner => this.Container.Resolve<MainWindow2>();

        private SectionFactory SectionFactory => this.Container.Resolve<SectionFactory>();

        private SectionViewModelFactory SectionModelFactory => this.Container.Resolve<SectionViewModelFactory>();

        private NormeRex.PlugIns.IO.IFileStorage FileStorage => this.Container.Resolve<NormeRex.PlugIns.IO.IFileStorage>();

        private NormeRex.PlugIns.Logging.ILog Log => this.Container.Resolve<NormeRex.PlugIns.Logging.ILog>();

        private NormeRex.PlugIns.Desktop.IContextHelp ContextHelp => this.Container.Resolve<NormeRex.PlugIns.Desktop.IContextHelp>();

        private SignatureLockCoordinator PackageSignatures => this.Container.Resolve<SignatureLockCoordinator>();

        private NormeRex.PlugIns.Desktop.IFileDialog FileDialog => this.Container.Resolve<NormeRex.PlugIns.Desktop.IFileDialog>();

        /// <summary>
        /// Treats the selected version as latest when its Index equals the number of list items
        /// that carry a real Version, for example Index 3 with three such items gives true and
        /// Index 2 gives false.
        /// </summary>
        private bool IsSelectedVersionLatest
        {
            get
            {
                var item = this.selectedVersion;
                NormeRex.PlugIns.Packages.IAssayPackageResultsVersion version;
                // A null selection and a selection whose Version is null both leave version null
                // and fall through to true.
                if (item != null)
                {
                    version = item.Version;
                }
                else
                {
                    version = null;
                }

                if (version != null)
                {
                    // Counts only entries with a non-null Version, so entries without a Version in
                    // the list do not shift the comparison.
                    return this.selectedVersion.Index == this.Versions.Count(v => v.Version != null);
                }

                return true;
            }
        }

        public string NormeRexVersion => NormeRex.ApplicationInformation.Version.ToString();

        /// <summary>
        /// The release date is written as a two-digit year, month and day inside parentheses,
        /// giving six digits between the brackets.
        /// </summary>
        public string NormeRexReleaseDate => string.Format("({0:yyMMdd})", BuildInfo.ReleaseDate);

        private ExportTarget Mode
        {
            get
            {
                return this.mode;
            }

            // There is no equality check, so assigning the same mode again still calls
            // UpdateSaveState, raises every notification and, in results mode, calls
            // StartTemplateWatcher again.
            set
            {
                this.mode = value;
                if (value == ExportTarget.Results)
                {
                    this.DataHub.StartTemplateWatcher();
                }

                // Save state is updated before the notifications so that bindings reading the
                // save-related properties see the new values.
                this.UpdateSaveState();
                this.RaisePropertyChanged("ResultsNamingDescription");
                this.RaisePropertyChanged("Title");
                this.RaisePropertyChanged("IsInProtocolMode");
                this.RaisePropertyChanged("IsCalculateButtonEnabled");
                this.RaisePropertyChanged("IsResultsContextVisible");
                this.RaisePropertyChanged("CanExportReport");
                this.RaisePropertyChanged("CanPerformSave");
                this.RaisePropertyChanged("CanPerformSaveProtocolAs");
                this.RaisePropertyChanged("CanPerformSaveResultsAs");
                this.RaisePropertyChanged("CanPerformExportProtocol");
                this.RaisePropertyChanged("ShowSaveBackstageTab");
                this.RaisePropertyChanged("CanSignProtocolOnly");
                this.RaisePropertyChanged("CanSignProtocolAndResults");
                // Mode-changed listeners are told last, after all property notifications for the
                // new mode have gone out.
                this.RaiseModeChanged();
            }
        }

        public bool IsInProtocolMode => this.Mode == ExportTarget.Protocol;

        /// <summary>
        /// Reflects how the package was opened, independent of the current Mode, which can be
        /// Results even for this package.
        /// </summary>
        public bool IsOpenedAsProtocol => this.Package.IsOpenedAsProtocol;

        public bool IsMtaConfigValid
        {
            get
            {
                return this.isMtaConfigValid;
            }

            // Stores the value without an equality check and raises IsCalculateButtonEnabled, so a
            // binding on the calculate button re-reads its state on every assignment.
            set
            {
                this.isMtaConfigValid = value;
                this.RaisePropertyChanged("IsCalculateButtonEnabled");
            }
        }
    }
}
