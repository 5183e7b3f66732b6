#region ReSharper suppressions

// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable InconsistentNaming
// ReSharper disable InvertIf
// ReSharper disable LocalizableElement
// ReSharper disable RedundantExtendsListEntry

#endregion

#region Imports

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Explorer.Helpers;
using NormeRex.Desktop.Explorer.Navigation;
using NormeRex.Desktop.Explorer.Views;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Launcher;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.ProtocolWizard;
using NormeRex.PlugIns.Saam;
using NormeRex.PlugIns.Signatures;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LicenseManagementViewModel = NormeRex.Desktop.Controls.LicenseManagementViewModel;
using LicenseUpdatedEventArgs = NormeRex.Desktop.Controls.LicenseUpdatedEventArgs;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using ExplorerBuildInfo = App.PackageSignatures.BuildInfo;

#endregion

namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Provides a view-model for the application main window. Handles user interaction
    /// and routing of application steps.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IDisposable
    {
        #region Constants

        private const string RESULTS_TAB_NAME = "Results";

        #endregion

        #region Fields

        private readonly IDependencyContainer container;
        private readonly List<StepViewModelBase> steps = new List<StepViewModelBase>();

        private readonly LicenseManagementViewModel licenseDetails;

        private readonly SecurityManagerViewModel securityManager;

        private readonly DiagnosticLogsViewModel diagnosticLogs;

        private StepViewModelBase selectedStep;
        private bool isInitialized;
        private bool isDisposed;

        // Specialized step types - we should try to avoid that
        private FolderStepViewModel protocolsStep;
        private PageStepViewModel quantificationStep;
        private FolderStepViewModel measurementsStep;
        private PageStepViewModel nivoStep;

        private readonly bool isLicenseOk = false;
        private string dataRootFolderPath;
        private string searchQuery;
        private readonly string workOutSharedFolderPath;

        private readonly bool isSecurityEnabled;
        private readonly bool IsMADAuthenticationEnabled;
        private readonly bool canSelectRootFolder;
        private readonly bool isSecurityToolsAvailable;
        private readonly bool isEnableSecurityVisible;
        private readonly bool isSecurityManagerVisible;
        private readonly bool isSecurityConfigurationVisible;
        private readonly bool isSecurityConfigurationSummaryVisible;
        private readonly RelayCommand copyVersionToClipboardCommand;
        private readonly RelayCommand moveUpCommand;
        private readonly RelayCommand moveBackwardCommand;
        private readonly RelayCommand moveForwardCommand;
        private readonly RelayCommand newCommand;
        private readonly RelayCommand openCommand;
        private readonly RelayCommand pasteCommand;
        private readonly RelayCommand cutCommand;
        private readonly RelayCommand copyCommand;

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        /// <param name="container">The dependency container.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="container"/> is <c>null</c>.
        /// </exception>
        public MainWindowViewModel(IDependencyContainer container)
        {
            this.container = container ?? throw new ArgumentNullException("container");

            this.diagnosticLogs = container.Resolve<DiagnosticLogsViewModel>();

            MExplorerNavigationService.Instance.Navigated += OnNavigated;


            // Commands
            copyVersionToClipboardCommand = new RelayCommand(OnCopyVersionToClipboard);
            moveUpCommand = new RelayCommand(OnMoveUp, OnCanMoveUp);
            moveBackwardCommand = new RelayCommand(OnMoveBackward, () => MExplorerNavigationService.Instance.CanGoBack);
            moveForwardCommand = new RelayCommand(OnMoveForward, () => MExplorerNavigationService.Instance.CanGoForward);
            newCommand = new RelayCommand(OnNew, OnCanNew);
            openCommand = new RelayCommand(OnOpen, OnCanOpen);
            pasteCommand = new RelayCommand(OnPaste, OnCanPaste);
            cutCommand = new RelayCommand(OnCut, OnCanCut);
            copyCommand = new RelayCommand(OnCopy, OnCanCopy);

            // Licensing
            licenseDetails = container.Resolve<LicenseManagementViewModel>();
            LicenseDetails.LicenseChanging += OnLicenseChanging;
            LicenseDetails.LicenseUpdated += OnLicenseUpdated;
            // This is read once at construction. Later license changes do not update it, so
            // IsResultsStepSelected keeps this initial answer.
            isLicenseOk = LicenseValidator.HasFeature(Features.MEVAApp);

            // Configuration
            workOutSharedFolderPath = container.Resolve<IWorkoutLocations>().ScriptsFolder;

            
            // Security
            isSecurityEnabled = (EnhancedSecurity.IsEnabled && EnhancedSecurity.IsLoggedIn);
            IsMADAuthenticationEnabled = EnhancedSecurity.IsEnabled && EnhancedSecurity.ExplicitAuthentication;
            // This reads IsSecurityEnabled, which returns isSecurityEnabled, so it must stay after
            // that field is assigned. When security is off, the root folder can always be
            // selected. Otherwise the user needs Edit rights and the resolved root folder must
            // equal the admin group name.
            canSelectRootFolder = !IsSecurityEnabled ||
                                   (EnhancedSecurity.CanPerformOperation(Operations.Edit) &&
                                    EnhancedSecurity.GetResolvedRootFolder() == Groups.c_AdminGroupName);
            bool hasSecurityFeature = LicenseValidator.HasFeature(Features.EnhancedSecurity);
            isSecurityConfigurationVisible = hasSecurityFeature && IsSecurityEnabled && EnhancedSecurity.UserType == UserLevel.SystemAdministrator;
            isSecurityConfigurationSummaryVisible = hasSecurityFeature && IsSecurityEnabled;
            isSecurityManagerVisible = hasSecurityFeature && IsSecurityEnabled && EnhancedSecurity.CanDisplayUserManagementConsole();
            // The "enable security" option is shown whenever the feature is unlicensed or security
            // is not active for this session.
            isEnableSecurityVisible = !hasSecurityFeature || !IsSecurityEnabled;
            // This is derived from the three visibility flags above, so it must be computed after
            // them.
            isSecurityToolsAvailable = IsSecurityConfigurationVisible || IsSecurityManagerVisible ||
                                       IsEnableSecurityVisible;
            // This is created after the flags. It is hooked so that user-group and display-name
            // changes reach the view.
            securityManager = new SecurityManagerViewModel(EnhancedSecurity);
            SecurityManager.PropertyChanged += OnSecurityManagerPropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the dependency container.
        /// </summary>
        private IDependencyContainer Container => container;

        /// <summary>
        /// Gets the enhanced security plugin.
        /// </summary>
        private ISecurityManagerClient EnhancedSecurity => Container.Resolve<ISecurityManagerClient>();
        
        /// <summary>
        /// Gets the electronic signatures plugin.
        /// </summary>
        private IElectronicSignatures ElectronicSignatures => Container.Resolve<IElectronicSignatures>();

        /// <summary>
        /// Gets the assay data.
        /// </summary>
        private IAssayData AssayData => Container.Resolve<IAssayData>();

        /// <summary>
        /// Gets the notification popup service.
        /// </summary>
        private INotificationService PopupNotificationService => Container.Resolve<INotificationService>();

        /// <summary>
        /// Gets the message box manager.
        /// </summary>
        private IMessageBoxManager MessageBoxManager => Container.Resolve<IMessageBoxManager>();

        /// <summary>
        /// Gets the settings plugin.
        /// </summary>
        private IExplorerSettings Settings => Container.Resolve<IExplorerSettings>();

        /// <summary>
        /// Gets the package editors plugin.
        /// </summary>
        private IPackageEditors PackageEditors => Container.Resolve<IPackageEditors>();

        /// <summary>
        /// Gets the assay data configurator plugin.
        /// </summary>
        private IAssayDataConfigurator AssayDataConfigurator => Container.Resolve<IAssayDataConfigurator>();

        /// <summary>
        /// Gets the protocol wizard dialog resolver.
        /// </summary>
        private IProtocolWizardDialog ProtocolWizardDialog => Container.Resolve<IProtocolWizardDialog>();

        /// <summary>
        /// Gets the license validator plugin.
        /// </summary>
        private ILicenseValidator LicenseValidator => Container.Resolve<ILicenseValidator>();

        /// <summary>
        /// Gets the SAAM plugin.
        /// </summary>
        private ISaamProvider SaamProvider => Container.Resolve<ISaamProvider>();

        /// <summary>
        /// Gets the main window plugin.
        /// </summary>
        private IMainWindow MainWindow => container.Resolve<IMainWindow>();

        ///<summary>
        ///Gets the logging plugin
        ///</summary>
        private ILog Log => container.Resolve<ILog>();

        /// <summary>
        /// Gets the license management view-model.
        /// </summary>
        public LicenseManagementViewModel LicenseDetails => licenseDetails;

        /// <summary>
        /// Gets the security manager view-model.
        /// </summary>
        public SecurityManagerViewModel SecurityManager => securityManager;

        /// <summary>
        /// Gets the selected results files.
        /// </summary>
        public List<string> GetSelectedResultsFiles()
        {
            // When the selected step is not a folder step, this returns null rather than an empty
            // list. The extension match ignores case, so "x.ASSAY-RESULTS" is included.
            var ssList = (this.SelectedStep as FolderStepViewModel)?.FileExplorer.SelectedFiles.Where(f =>
                Path.GetExtension(f)?.Equals(".assay-results", StringComparison.OrdinalIgnoreCase) == true);
            return ssList?.ToList();
        }

        /// <summary>
        /// Gets the diagnostic logs view-model.
        /// </summary>
        public DiagnosticLogsViewModel DiagnosticLogs => diagnosticLogs;

        /// <summary>
        /// Gets or sets the selected step.
        /// </summary>
        public StepViewModelBase SelectedStep
        {
            get { return selectedStep; }
            private set
            {
                if (selectedStep == value)
                    return;

                // The step is switched first without navigating, so the view updates at once.
                // After initialization, the change is also recorded in navigation history. During
                // InitializeSteps, isInitialized is false, so nothing is pushed while the history
                // is being rebuilt.
                SetStep(value);

                if (!isInitialized)
                    return;

                // Only the search results step carries a parameter, which is the current query.
                // Every other step navigates with a null configuration.
                object parameter = GetParameter(value);

                // This uses selectedStep, which SetStep has just set to the new value.
                MExplorerNavigationService.Instance.NavigateTo(new StepParameters(selectedStep.Id, parameter));
            }
        }

        /// <summary>
        /// Gets whether the last logging information is available.
        /// </summary>
        public bool IsLastLoggingAvailable => ((SelectedStep as SearchResultsStepViewModel) != null) &&
                                              IsSecurityEnabled;

        /// <summary>
        /// Gets the version information.
        /// </summary>
        public string NormeRexVersion
        {
            get { return ApplicationInformation.Version.ToString(); }
        }

        /// <summary>
        /// Gets the release date.
        /// </summary>
        public string NormeRexReleaseDate
        {
            // This formats the release date as two-digit year, month and day in parentheses, for
            // example "(yyMMdd)" gives six digits such as "(990102)".
            get { return $"({ExplorerBuildInfo.BuildDate:yyMMdd})"; }
        }

        /// <summary>
        /// Gets all the steps.
        /// </summary>
        public IEnumerable<StepViewModelBase> Steps => steps;

        // The Welcome step
        private WelcomeStepViewModel WelcomeStep => steps.OfType<WelcomeStepViewModel>().FirstOrDefault();

        /// <summary>
        /// Gets or sets the index of selected step.
        /// </summary>
        public int SelectedStepIndex
        {
            get { return steps.IndexOf(SelectedStep); }
            set
            {
                // This logs before the change, so the first value shown is the old index.
                Log.Debug($"VM: Selected step index has changed from {SelectedStepIndex} to {value}");
                // Indexes outside 0..Count-1, including the -1 the view sends when it clears its
                // selection, are ignored and the current step is kept.
                if (value > -1 && value < steps.Count)
                    SelectedStep = steps[value];
            }
        }

        /// <summary>
        /// Gets whether the quality control tab may be selected.
        /// </summary>
        public bool IsQcBarEnabled => IsResultsStepSelected &&
                                        EnhancedSecurity.CanPerformOperation(Operations.EditQCFile);

        /// <summary>
        /// Gets the results step.
        /// </summary>
        public bool IsResultsStepSelected
        {
            get
            {
                // This returns false when nothing is selected (index -1) or when the license
                // checked at construction lacked the app feature. Otherwise a tab counts as
                // Results when its TabName equals "Results" regardless of case.
                if (SelectedStepIndex < 0 || !isLicenseOk)
                    return false;

                ViewModels.FolderStepViewModel folderStep = steps[SelectedStepIndex] as ViewModels.FolderStepViewModel;
                return folderStep != null && folderStep.TabName.Equals(RESULTS_TAB_NAME, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        /// <summary>
        /// Gets or sets the root folder path.
        /// </summary>
        public string DataRootFolderPath
        {
            get { return dataRootFolderPath; }
            private set
            {
                if (dataRootFolderPath == value)
                    return;

                dataRootFolderPath = value;
                RaisePropertyChanged("DataRootFolderPath");
            }
        }

        /// <summary>
        /// Gets or sets number of recent files shown on welcome page.
        /// </summary>
        public int NumberRecentFiles
        {
            get { return Settings.RecentFilesCount; }
            set
            {
                if (Settings.RecentFilesCount == value)
                    return;

                Settings.RecentFilesCount = value;

                WelcomeStep?.UpdateRecentFiles();
                RaisePropertyChanged("NumberRecentFiles");
            }
        }

        /// <summary>
        /// Gets or sets the search query.
        /// </summary>
        public string SearchQuery
        {
            get { return searchQuery; }
            set
            {
                if (searchQuery == value)
                    return;

                searchQuery = value;
                RaisePropertyChanged("SearchQuery");
            }
        }

        public bool IsNivoSupported => false;

        /// <summary>
        /// Gets whether the measurements tab is visible.
        /// </summary>
        public bool ShowMeasurementsTab
        {
            get { return Settings.ShowMeasurementsTab; }
            set
            {
                Settings.ShowMeasurementsTab = value;
                RaisePropertyChanged("ShowMeasurementsTab");

                if (measurementsStep != null)
                    measurementsStep.IsVisible = value;

                // Hiding the tab moves the selection to the quantification page, even when a
                // different tab was selected.
                if (!value)
                    SelectedStep = quantificationStep;
            }
        }

        /// <summary>
        /// Gets whether the nivo tab is visible.
        /// </summary>
        public bool ShowNivoTab
        {
            // Always false while IsNivoSupported is false, whatever the stored setting holds.
            get { return IsNivoSupported ? Settings.ShowNivoTab : false; }
            set
            {
                Settings.ShowNivoTab = value;
                RaisePropertyChanged(() => ShowNivoTab);

                if (nivoStep != null)
                    nivoStep.IsVisible = value;

                // This behaves like the measurements setter: turning the tab off moves the
                // selection to the quantification page.
                if (!value)
                    SelectedStep = quantificationStep;
            }   
        }

        /// <summary>
        /// Gets or sets whether to show active windows.
        /// </summary>
        public bool ShowActiveWindows
        {
            get { return Settings.ShowActiveWindows; }
            set
            {
                Settings.ShowActiveWindows = value;

                if (WelcomeStep != null)
                    WelcomeStep.IsActiveTabAllowed = value;
            }
        }

        /// <summary>
        /// Gets or sets whether to launch protocol with options.
        /// </summary>
        public bool LaunchProtocolWithOptions
        {
            get { return Settings.LaunchProtocolWithOptions; }
            set
            {
                Settings.LaunchProtocolWithOptions=value;
                RaisePropertyChanged(() => LaunchProtocolWithOptions);
            }
        }

        /// <summary>
        /// Gets or sets whether to show QuiPE in recent files, favorites, and context menu.
        /// </summary>
        public bool ShowQuiPE
        {
            get { return Settings.ShowProtocolEditor; }
            set
            {
                Settings.ShowProtocolEditor=value;
                RaisePropertyChanged(() => ShowQuiPE);
            }
        }

        /// <summary>
        /// Gets the path of the WorkOut shared folder.
        /// </summary>
        public string WorkOutSharedFolderPath => workOutSharedFolderPath;

        /// <summary>
        /// Gets whether the workout has side installation.
        /// </summary>
        public bool HasWorkOutSideInstallation => Directory.Exists( WorkOutSharedFolderPath );

        /// <summary>
        /// Gets whether Security is enabled.
        /// </summary>
        public bool IsSecurityEnabled => isSecurityEnabled;

        /// <summary>
        /// Gets whether explicit authentication is enabled.
        /// </summary>
        public bool IsMADAuthentication => IsMADAuthenticationEnabled;

        /// <summary>
        /// Gets whether the root folder can be selected.
        /// </summary>
        public bool CanSelectRootFolder => canSelectRootFolder;

        /// <summary>
        /// Gets whether Security tools are available.
        /// </summary>
        public bool IsSecurityToolsAvailable => isSecurityToolsAvailable;

        /// <summary>
        /// Gets whether enabling security can be performed.
        /// </summary>
        public bool IsEnableSecurityVisible => isEnableSecurityVisible;

        /// <summary>
        /// Gets whether security manager is visible.
        /// </summary>
        public bool IsSecurityManagerVisible => isSecurityManagerVisible;

        /// <summary>
        /// Gets whether security configuration can be performed.
        /// </summary>
        public bool IsSecurityConfigurationVisible => isSecurityConfigurationVisible;

        /// <summary>
        /// Gets whether security configuration summary is visible.
        /// </summary>
        public bool IsSecurityConfigurationSummaryVisible => isSecurityConfigurationSummaryVisible;

        /// <summary>
        /// Gets the command for copying version to clipboard.
        /// </summary>
        public RelayCommand CopyVersionToClipboardCommand => copyVersionToClipboardCommand;

        /// <summary>
        /// Gets the command for moving upper level.
        /// </summary>
        public RelayCommand MoveUpCommand => moveUpCommand;

        /// <summary>
        /// Gets the command for moving backward.
        /// </summary>
        public RelayCommand MoveBackwardCommand => moveBackwardCommand;

        /// <summary>
        /// Gets the command for moving forward.
        /// </summary>
        public RelayCommand MoveForwardCommand => moveForwardCommand;

        /// <summary>
        /// Gets the command for creating a new file.
        /// </summary>
        public RelayCommand NewCommand => newCommand;

        /// <summary>
        /// Gets the command for opening a selected file.
        /// </summary>
        public RelayCommand OpenCommand => openCommand;

        /// <summary>
        /// Gets the command for pasting a file or folder.
        /// </summary>
        public RelayCommand PasteCommand => pasteCommand;

        /// <summary>
        /// Gets the command for cutting a file or folder.
        /// </summary>
        public RelayCommand CutCommand => cutCommand;

        /// <summary>
        /// Gets the command for copying a file or folder.
        /// </summary>
        public RelayCommand CopyCommand => copyCommand;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the logic of navigating between various steps has issued
        /// a navigation request.
        /// </summary>
        public event Action<MainWindowViewModel, StepViewModelBase> Navigated;

        /// <summary>
        /// Raises the <see cref="Navigated"/> event.
        /// </summary>
        private void OnNavigated()
        {
            // A copy of the delegate could be taken to avoid a race, but this runs on the UI
            // thread alongside its subscribers.
            if (Navigated == null)
                return;

            Navigated(this, SelectedStep);
        }

        /// <summary>
        /// Occurs when an explicit request has been made to show the expired support page.
        /// </summary>
        public event EventHandler SupportExpiredViewRequested;

        /// <summary>
        /// Occurs when an explicit request has been made to show the restored support page.
        /// </summary>
        public event EventHandler SupportRestoredViewRequested;

        /// <summary>
        /// Occurs when the existence of the user group changes.
        /// </summary>
        public event EventHandler<SecurityManagerViewModel.UserGroupExistsEventArgs> UserGroupExistChanged;

        /// <summary>
        /// Occurs when the steps have been loaded.
        /// </summary>
        public event EventHandler ViewModelStepsLoaded;

        #endregion

        #region Actions

        /// <summary>
        /// Event handler for license manager's license changing event which resets the assay data configurator
        /// </summary>
        private void OnLicenseChanging(object sender, EventArgs e)
        {
            // The data root is marked as not configured before the license switches, so the update
            // handler will configure it again.
            AssayData.IsDataRootConfigured = false;
        }

        public void SetDefaultSecurityManagerProperties()
        {
            SecurityManager.RaiseAllPropertyChanged();
        }

        private void UpdateUserText()
        {
            // Update the security user label with the appropriate value
            UpdateSecurityUser("Welcome, " + EnhancedSecurity.LoggedInUserFullName);
        }

        private void UpdateUserGroupExist(Boolean newGroupExist)
        {
            UserGroupExistChanged?.Invoke(this, new SecurityManagerViewModel.UserGroupExistsEventArgs(newGroupExist));
        }

        /// <summary>
        /// Property changed event for security manager
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The property event args</param>
        private void OnSecurityManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var pName = e.PropertyName;
            if (pName == "UserGroupExists")
            {
                // The new group-existence state is forwarded to view listeners. A change of the
                // logged-in name refreshes the welcome text instead.
                UpdateUserGroupExist((sender as SecurityManagerViewModel).UserGroupExists);
            }
            else if (pName == "LoggedInUserFullName")
            {
                UpdateUserText();
            }
        }

        private void UpdateSecurityUser(string message)
        {
            // The welcome text is pushed into the welcome page as its configuration. SelectedStep
            // is raised so the view rebinds the page shown.
            var welcomeStep = Steps.FirstOrDefault(step => step is WelcomeStepViewModel);
            welcomeStep?.ApplyConfiguration(message);
            RaisePropertyChanged<StepViewModelBase>(() => SelectedStep);
        }
        
        /// <summary>
        /// License Update Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLicenseUpdated(object sender, LicenseUpdatedEventArgs e)
        {
            // A missing license, or one that is invalid for a reason other than expired support,
            // ends the application. A license with expired support stays usable, and only the
            // expired-support page and message are shown.
            if (e.License == null || (!e.License.IsValid && !e.License.IsSupportExpired))
                 {
                     var result = MessageBoxManager.Show("License is deactivated and the application will be terminated. "
                         + "You will be prompted to activate a new license on the next app start.",
                         "License Deactivated",
                         MessageBoxButton.OK, MessageBoxImage.Warning, MainWindow.Self);

                     Application.Current.Shutdown();
                     return;
                 }
                 if (e.License.IsSupportExpired)
                 {
                     SupportExpiredViewRequested?.Invoke(this, EventArgs.Empty);
                     LicenseValidator.DisplayLicenseIssuesMessage(MainWindow.Self, e.License);
                 }
                 else
                 {
                     SupportRestoredViewRequested?.Invoke(this, EventArgs.Empty);
                 }
                 // The assay data configuration is initialized again after every license update
                 // that does not shut down. It pairs with OnLicenseChanging, which marks the data
                 // root as not configured.
                 var report = AssayDataConfigurator.Initialize(MainWindow.Self);
           LicenseValidator.DisplayLicenseExpirationMessage();
        }

        #endregion

        #region Search

        /// <summary>
        /// Performs a search based on the current search query content.
        /// </summary>
        public async Task<SearchResult> PerformSearchAsync()
        {
            // Null and empty queries are rejected with a popup and a result that is not treated as
            // an exception. A query of spaces is not rejected here.
            if (string.IsNullOrEmpty(SearchQuery))
            {
                PopupNotificationService.Show
                    (
                        "Search query cannot be empty.",
                        "NormeRex",
                        NotificationType.Warning
                    );

                return new SearchResult(true, "Empty Query");
            }

            SearchResultsStepViewModel searchResultsStep = 
                steps.OfType<SearchResultsStepViewModel>().FirstOrDefault();

            if (searchResultsStep == null)
                throw new InvalidOperationException("Search results section could not be loaded.");

            // The search step must be visible and selected before the search runs, so the results
            // tab is shown even for a repeated query.
            searchResultsStep.IsVisible = true;
            SetStep(searchResultsStep);

            // History is only recorded after initialization. The entry carries a null
            // configuration, unlike the SelectedStep setter, which passes the query.
            if (isInitialized)
                MExplorerNavigationService.Instance.NavigateTo(new StepParameters(selectedStep.Id, null));

            // If a search is already running, the tab is still brought forward, but a second
            // search is not started.
            if (searchResultsStep.IsSearching)
                return new SearchResult(true, "Already Searching");

            // The shared search engine takes the query before the step runs the search.
            Container.Resolve<SearchEngine>().SearchQuery = this.SearchQuery;
            return await searchResultsStep.ExecuteSearchAsync();
        }

        #endregion

        #region Copy Version

        /// <summary>
        /// Copies the version information to the clipboard.
        /// </summary>
        private void OnCopyVersionToClipboard()
        {
            // The clipboard receives the version and the bracketed release date separated by a
            // space.
            Clipboard.SetText($"{NormeRexVersion} {NormeRexReleaseDate}");
        }

        #endregion

        #region Cut/Copy/Paste

        private void OnCopy()
        {
            ((FolderStepViewModel) SelectedStep).FileExplorer.ExecuteCopy();
            // Copy and cut change what can be pasted, so the paste command is asked to re-query.
            PasteCommand.RaiseCanExecuteChanged();
        }

        private bool OnCanCopy()
        {
            // When the step is not a folder step, the null-conditional yields null, and null > 0
            // is false, so the command is disabled.
            return (SelectedStep as FolderStepViewModel)?.FileExplorer.fileView.SelectedCount > 0;
        }

        private void OnCut()
        {
            ((FolderStepViewModel) SelectedStep).FileExplorer.ExecuteCut();
            PasteCommand.RaiseCanExecuteChanged();
        }

        private bool OnCanCut()
        {
            return (SelectedStep as FolderStepViewModel)?.FileExplorer.fileView.SelectedCount > 0;
        }

        private void OnPaste()
        {
            ((FolderStepViewModel) SelectedStep).FileExplorer.ExecutePaste();
            PasteCommand.RaiseCanExecuteChanged();
        }

        private bool OnCanPaste()
        {
            // The comparison with true turns a null from a non-folder step into false.
            return (SelectedStep as FolderStepViewModel)?.FileExplorer.HasClipboardData == true;
        }


        #endregion

        #region Open

        /// <summary>
        /// Opens selected file.
        /// </summary>
        private void OnOpen()
        {
            FolderStepViewModel currentStep = SelectedStep as FolderStepViewModel;

            if (currentStep == null)
                return;

            currentStep.FileExplorer.OpenSelectedItem();
        }

        /// <summary>
        /// Gets whether open command can be invoked.
        /// </summary>
        private bool OnCanOpen()
        {
            // Opening requires a valid license, checked live on LicenseDetails rather than through
            // the isLicenseOk value taken at construction.
            if (!LicenseDetails.IsValid)
                return false;

            FolderStepViewModel currentStep = SelectedStep as FolderStepViewModel;

            if (currentStep != null)
                return currentStep.FileExplorer.HasSelectedItem;

            return false;
        }

        #endregion

        #region New

        /// <summary>
        /// Gets whether new command can be invoked.
        /// </summary>
        private bool OnCanNew()
        {
            if (!LicenseDetails.IsValid)
                return false;

            return (SelectedStep == protocolsStep || SelectedStep == quantificationStep);
        }

        /// <summary>
        /// Invoked when new item has to be created in the task section.
        /// </summary>
        private void OnNew()
        {
            // This checks the same rule as the command's CanExecute again, because the handler can
            // be reached without the view checking it first. Only the protocols and quantification
            // tabs allow New, and only with a valid license.
            if (!NewCommand.CanExecute(null))
                return;

            // Protocols has nothing to do with the file explorer, we are using the wizard
            var wizardResult = ProtocolWizardDialog.Show(null, new string[0]);
            // A cancelled wizard, or one finished without asking for a launch, ends here with
            // nothing launched.
            if (!wizardResult.IsSuccess || !wizardResult.ShouldLaunchProtocol)
                return;

            // Launching needs both the launch permission and protocol approval through electronic
            // signatures. If either fails, the method stops silently.
            if (!EnhancedSecurity.CanPerformOperation(Operations.LaunchProtocol, true, true)) return;
            if (!ElectronicSignatures.ValidateProtocolApproval(wizardResult.ProtocolPath, true)) return;

            PackageEditors.LaunchAssayPackage(wizardResult.ProtocolPath, wizardResult.LaunchArgs);
        }

        #endregion

        #region Move up

        /// <summary>
        /// Invoked when backward move in the directory has to be invoked.
        /// </summary>
        private bool OnCanMoveUp()
        {
            // When the root folder cannot be selected, Move Up is always enabled. Otherwise it
            // needs a folder step to be selected.
            return !CanSelectRootFolder || (SelectedStep as FolderStepViewModel) != null;
        }

        /// <summary>
        /// Invoked when backward move in the directory has to be invoked.
        /// </summary>
        private void OnMoveUp() 
        {
            FolderStepViewModel currentFolderStep = SelectedStep as FolderStepViewModel;

            if (currentFolderStep != null)
            {
                string currentFolderParent = currentFolderStep.GetParentIfAvailable();

                // A folder with no available parent is reported as an invalid operation rather
                // than ignored.
                if (currentFolderParent == null)
                    throw new InvalidOperationException("The operation could not be performed for current object configuration.");

                // Moving up is recorded as a history entry for the same step, carrying the parent
                // path.
                MExplorerNavigationService.Instance.NavigateTo(new StepParameters(currentFolderStep.Id, currentFolderParent));

                return;
            }

            throw new InvalidOperationException("The operation is not available in current context.");
        }

        #endregion

        #region Move forward

        /// <summary>
        /// Invoked when forward move in the directory has to be invoked.
        /// </summary>
        private void OnMoveForward()
        {
            MExplorerNavigationService.Instance.GoForward();
        }

        #endregion

        #region Move backward

        /// <summary>
        /// Invoked when backward move in the directory has to be invoked.
        /// </summary>
        private void OnMoveBackward()
        {
            MExplorerNavigationService.Instance.GoBack();
        }

        #endregion

        #region Select root

        /// <summary>
        /// Attempts to set a new root folder for the assay data.
        /// </summary>
        /// <param name="folderPath">Path of the folder to become the new assay data root.</param>
        public void TrySetAssayDataRootPath(string folderPath)
        {
            // Selecting the current root again is a no-op according to Str.Cmpi, so history and
            // steps are kept.
            if (Str.Cmpi(folderPath, AssayData.DataRootFilePath))
                return;

            var report = AssayDataConfigurator.SetDataRoot(folderPath, MainWindow.Self);

            // If the report is fatal, the view-model is left exactly as it was. History and steps
            // are not touched.
            if (report.IsFatal)
                return;

            // The root is read back from AssayData, not taken from folderPath, so the displayed
            // path is the one the configurator settled on. The old history is cleared because its
            // entries point into the previous root. The steps are then rebuilt for the new
            // folders.
            DataRootFolderPath = AssayData.DataRootFilePath;
            MExplorerNavigationService.Instance.ClearHistory();
            InitializeSteps();
            InitSecurityManager();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Gets the navigation parameter for the given step.
        /// </summary>
        /// <param name="value">The step.</param>
        object GetParameter(StepViewModelBase value)
        {
            if (value as SearchResultsStepViewModel == null)
                return null;

            return SearchQuery;
        }

        #endregion

        #region Initialization

        public void Initialize()
        {
            DataRootFolderPath = AssayData.DataRootFilePath;
            InitializeSteps();
        }

        /// <summary>
        /// Rebuild order matters. isInitialized is cleared so selection changes during the rebuild
        /// add no history. The steps are rebuilt, history is cleared, and then the first step is
        /// navigated to so it becomes the first history entry. Only after that are listeners told
        /// and the instance marked initialized.
        /// </summary>
        private void InitializeSteps()
        {
            isInitialized = false;
            ClearSteps();
            MExplorerNavigationService.Instance.ClearHistory();

            // When the data root has no pages and no steps were added, no navigation happens and
            // SelectedStep keeps its previous value.
            var firstStep = steps.FirstOrDefault();

            if (firstStep != null)
                MExplorerNavigationService.Instance.NavigateTo(new StepParameters(firstStep.Id, firstStep.GetActualConfiguration()));

            // The sender is null, not this instance.
            ViewModelStepsLoaded?.Invoke(null, EventArgs.Empty);
            isInitialized = true;
        }

        private void InitSecurityManager()
        {
            // Security data is only reloaded when enhanced security is enabled, after the steps
            // have been rebuilt for the new root.
            if (EnhancedSecurity.IsEnabled)
                SecurityManager.ReloadInformation();
        }

        /// <summary>
        /// Steps are added in a fixed order: data pages, then search results, then the five folder
        /// tabs. SelectedStepIndex and the view's tab positions depend on that order. Hidden steps
        /// stay in the list, so indexes do not shift when a tab is shown or hidden.
        /// </summary>
        private void ClearSteps()
        {
            steps.Clear();

            foreach (string nextName in AssayData.GetPageNames())
            {
                PageStepViewModel nextPageStep = container.Resolve<PageStepViewModel>(nextName.ToLower());
                nextPageStep.SetName(nextName);
                nextPageStep.IsVisible = true;

                // The last page exposing a quantification manager becomes the fallback selection
                // when the measurements or nivo tab is hidden.
                if (nextPageStep.QuantificationManager != null)
                    quantificationStep = nextPageStep;

                if (nextPageStep.Nivo != null)
                {
                    nivoStep = nextPageStep;
                    // ShowNivoTab always returns false while IsNivoSupported is false, so the nivo
                    // page is added but kept hidden.
                    nextPageStep.IsVisible = ShowNivoTab;
                }
                nextPageStep.RequestNavigate += OnRequestNavigate;
                steps.Add(nextPageStep);
            }
            // The search results step is added without being made visible. PerformSearchAsync
            // shows it on the first search.
            steps.Add(container.Resolve<SearchResultsStepViewModel>());

            // The order here fixes the folder tab order: protocols, measurements, results,
            // layouts, reports.
            string[] folders =
                {
                    AssayData.ProtocolsFolderPath,
                    AssayData.MeasurementsFolderPath,
                    AssayData.ResultsFolderPath,
                    AssayData.LayoutsFolderPath,
                    AssayData.ReportsFolderPath
                };

            foreach (string nextFolder in folders)
            {
                FolderStepViewModel nextFolderStep = container.Resolve<FolderStepViewModel>();
                nextFolderStep.SetRootFolder(nextFolder);
                // This must run before the measurements check below, because that check relies on
                // measurementsStep having been assigned for this step.
                SetUpFolderStep(nextFolderStep);
                steps.Add(nextFolderStep);

                // A hidden measurements step is still kept in the list, so ShowMeasurementsTab can
                // reveal it later without rebuilding the steps.
                if (measurementsStep == nextFolderStep && !ShowMeasurementsTab)
                    continue;

                nextFolderStep.IsVisible = true;
            }
        }

        /// <summary>
        /// Applies customizations after the control has been displayed
        /// </summary>
        public void ApplyCustomizations()
        {
            // Update the security message for the application to use proper elements
            if (EnhancedSecurity.IsEnabled)
            {
                CheckForUsernameDisplay();

               CheckESValidation();
            }
        }

        private void CheckForUsernameDisplay()
        {
            Log.Debug("Show User Name on Welcome page.");
            SetDefaultSecurityManagerProperties();
        }

        private void CheckESValidation()
        {
            // Nothing is reported when the system counts as secured. Otherwise the out value is
            // placed in the notice.
            if (EnhancedSecurity.GetIsSystemSecured(out var additionalSecurityInformation))
                return;

            Log.Debug("ES Validate System Secured.");
            SaamProvider.Display(KnownNotifications.ESSystemNotSecured, SaamMessageType.Information, true, true,
                $"Enhanced Security is enabled but the system is not currently secured because you are logged in to Windows with an administrator account. (Log in to Windows with {additionalSecurityInformation} to secure the system.)");
        }

        /// <summary>
        /// Sets up the given folder step by assigning specialized roles to
        /// certain types of step view-models.
        /// </summary>
        /// <param name="folderStep">The folder step to set up.</param>
        private void SetUpFolderStep(FolderStepViewModel folderStep)
        {
            // Role matching uses a case-insensitive comparison of the root path. This is
            // consistent with Windows paths, where "C:\Data" and "c:\data" name the same folder.
            if (string.Equals(folderStep.RootPath, AssayData.ProtocolsFolderPath, StringComparison.OrdinalIgnoreCase))
                protocolsStep = folderStep;

            if (string.Equals(folderStep.RootPath, AssayData.MeasurementsFolderPath, StringComparison.OrdinalIgnoreCase))
                measurementsStep = folderStep;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles every history move, whether it comes from a new selection, Back/Forward or a
        /// folder change inside a tab. Folder-step events stay wired only to the selected step.
        /// When the step id changes, the old step is unhooked before the switch and the new one is
        /// hooked after its configuration is applied. When only the configuration changes within
        /// the same step, the handlers are neither removed nor added again, so they are never
        /// attached twice.
        /// </summary>
        private void OnNavigated(NormeRex.Desktop.Explorer.Navigation.StepParameters oldParameters, NormeRex.Desktop.Explorer.Navigation.StepParameters newParameters)
        {
            if (oldParameters.Id != newParameters.Id)
            {
                var oldStep = steps.FirstOrDefault(step => step.Id == oldParameters.Id);

                if (oldStep as FolderStepViewModel != null)
                    UnregisterEvents((FolderStepViewModel)oldStep);

                var newStep = steps.FirstOrDefault(step => step.Id == newParameters.Id);

                // This goes through SetStep rather than the SelectedStep setter, so it does not
                // push another history entry while history is being replayed.
                SetStep(newStep);
            }

            // This runs for every navigation, including moves within the same step. In that case
            // the configuration is the folder path or search query carried by the history entry.
            SelectedStep.ApplyConfiguration(newParameters.Configuration);

            // This matches the unregister step above: subscribe only when the step actually
            // changed.
            if (oldParameters.Id != newParameters.Id && SelectedStep as FolderStepViewModel != null)
                RegisterEvents((FolderStepViewModel)SelectedStep);

            OnNavigated();

            // Update ICommand's CanExecute status every time we iterate throughout steps
            moveUpCommand.RaiseCanExecuteChanged();
            // Back and Forward availability changes after every history move, so their CanExecute
            // is refreshed here as well as Move Up.
            moveBackwardCommand.RaiseCanExecuteChanged();
            moveForwardCommand.RaiseCanExecuteChanged();
            openCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// This is the only place selectedStep is written. It raises every property and command
        /// that is derived from the selection.
        /// </summary>
        private void SetStep(StepViewModelBase step)
        {
            if (selectedStep == step)
                return;

            selectedStep = step;
            RaisePropertyChanged("SelectedStep");
            RaisePropertyChanged("SelectedStepIndex");
            RaisePropertyChanged("IsLastLoggingAvailable");
            RaisePropertyChanged("IsResultsStepSelected");
            RaisePropertyChanged("IsQcBarEnabled");
            newCommand.RaiseCanExecuteChanged();
        }

        private void RegisterEvents(FolderStepViewModel folderStep)
        {
            var fileExplorer = folderStep.FileExplorer;
            folderStep.CurrentFolderChanged += OnNavigationFolderUpdated;
            fileExplorer.SelectedItemChanged += OnSelectedItemChanged;
        }

        private void UnregisterEvents(FolderStepViewModel folderStep)
        {
            var fileExplorer = folderStep.FileExplorer;
            folderStep.CurrentFolderChanged -= OnNavigationFolderUpdated;
            fileExplorer.SelectedItemChanged -= OnSelectedItemChanged;
        }

        private void OnSelectedItemChanged(FileExplorerControl arg1, string arg2)
        {
            // A selection change inside the file explorer affects open, cut and copy. Paste
            // depends on clipboard state instead.
            openCommand.RaiseCanExecuteChanged();
            cutCommand.RaiseCanExecuteChanged();
            copyCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Event handler for selected folder step folder change.
        /// </summary>
        private void OnNavigationFolderUpdated(FolderStepViewModel arg1, string arg2)
        {
            // A folder change inside the current tab becomes a history entry with the same step
            // id. OnNavigated then applies the path without switching steps.
            MExplorerNavigationService.Instance.NavigateTo(new StepParameters(SelectedStep.Id, arg2));
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed)
                return;

            // The guard makes repeated calls harmless. Each step is disposed once.
            steps.ForEach(step => step.Dispose());
            isDisposed = true;
        }

        /// <summary>
        /// Event Handler for the StepViewModel Navigate Request
        /// </summary>
        /// <param name="sender">The source of the event</param>
        /// <param name="e">The event args</param>
        private void OnRequestNavigate(object sender, StepViewModelBase.RequestNavigateEventArgs e)
        {
            // This goes through the SelectedStep setter, so the request is recorded in history.
            // First throws when no step has the requested name, and the name match is
            // case-sensitive.
            SelectedStep = steps.First(s => s.Name.Equals(e.SectionName));
        }


        #endregion

    }
}
