/*
 * Backs the explorer's welcome page. It builds three link lists, exposes the recent protocol and
 * results lists and the trackers of open protocol and results windows, and keeps a two-tab choice
 * (Recent or Active) consistent with them. The constructor resolves the four lists from the
 * container and subscribes to their ItemsRefreshed events before calling UpdateRecentFiles, so
 * refreshes triggered there reach the handlers. Explorer settings and the wizard dialog are
 * resolved from the container on every access rather than cached. Commands run the protocol
 * wizard, gated by permission and approval checks, or request navigation to the protocols or
 * results folder by its folder name.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using App.PackageSignatures;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.ProtocolWizard;
using NormeRex.PlugIns.Security;


namespace NormeRex.Desktop.Explorer.ViewModels
{
    class WelcomeStepViewModel : PageStepViewModel
    {
        /// <summary>
        /// The one flag behind both tab properties: true means Recent and false means Active.
        /// Exactly one tab is therefore selected at any time.
        /// </summary>
        bool _isRecentTabSelected = true;

        public WelcomeStepViewModel(IDependencyContainer container)
            : base(container)
        {
            NewProtocolCommand = new RelayCommand(NewProtocolCommandExecute);
            NavigateProtocolTabCommand =
                new RelayCommand(NavigateProtocolTabCommandExecute);
            NavigateResultsTabCommand =
                new RelayCommand(NavigateResultsTabCommandExecute);
            
            // Copying into lists runs the iterator methods once, so the license checks inside them
            // are made at construction and not each time the view enumerates.
            NormeRexDesktopInformationLinks =
                new List<HyperLinkItemViewModel>(GetNormeRexDesktopInformationLinks());

            ProductVideosLinks =
                new List<HyperLinkItemViewModel>(GetProductVideosLinks());
            
            SupportLinks =
                new List<HyperLinkItemViewModel>(GetSupportLinks());

            RecentProtocols = Container.Resolve<ProtocolsRecentFilesViewModel>();
            // Both recent lists share one handler and both window trackers share another, so a
            // refresh of either list in a pair has the same effect.
            RecentProtocols.ItemsRefreshed += OnPackageCollectionChanged;

            RecentResults = Container.Resolve<ResultsRecentFilesViewModel>();
            RecentResults.ItemsRefreshed += OnPackageCollectionChanged;

            ActiveProtocols = Container.Resolve<ProtocolWindowTracker>();
            ActiveProtocols.ItemsRefreshed += OnAnalysisWindowCollectionChanged;
            
            ActiveResults = Container.Resolve<ResultsWindowTracker>();
            ActiveResults.ItemsRefreshed += OnAnalysisWindowCollectionChanged;

            // Runs after the subscriptions above so the first refresh can update HasRecentFiles
            // and the tab choice.
            UpdateRecentFiles();
        }

        IProtocolWizardDialog ProtocolWizardDialog
        {
            get
            {
                // Resolved anew on each command execution.
                return Container.Resolve<IProtocolWizardDialog>();
            }
        }

        IExplorerSettings ExplorerSettings
        {
            get
            {
                return Container.Resolve<IExplorerSettings>();
            }
        }

        public ProtocolsRecentFilesViewModel RecentProtocols { get; }

        public ResultsRecentFilesViewModel RecentResults { get; }

        public ProtocolWindowTracker ActiveProtocols { get; }

        public ResultsWindowTracker ActiveResults { get; }

        public GridLength RecentColumnWidth
        {
            get
            {
                // The stored width is an int, so the column always gets an absolute pixel length.
                return new GridLength(ExplorerSettings.RecentFilesWidth);
            }
            set
            {
                // Only absolute lengths are saved; star or auto sizes are ignored. The cast
                // truncates, so 250.7 is stored as 250.
                if (value.IsAbsolute)
                {
                    ExplorerSettings.RecentFilesWidth = (int)value.Value;
                }
            }
        }

        public bool IsRecentTabSelected
        {
            get
            {
                return _isRecentTabSelected;
            }
            set
            {
                // Setting false is ignored, so clearing one radio-style binding cannot leave both
                // tabs unselected. Only setting the other tab to true moves the selection.
                if (!value)
                {
                    return;
                }

                _isRecentTabSelected = true;
                // Both names are raised because both getters read the same field.
                RaisePropertyChanged("IsRecentTabSelected");
                RaisePropertyChanged("IsActiveTabSelected");
            }
        }

        public bool IsActiveTabSelected
        {
            get
            {
                return !_isRecentTabSelected;
            }
            set
            {
                // Mirrors IsRecentTabSelected: only true changes the selection.
                if (!value)
                {
                    return;
                }

                _isRecentTabSelected = false;
                RaisePropertyChanged("IsRecentTabSelected");
                RaisePropertyChanged("IsActiveTabSelected");
            }
        }

        public bool IsActiveTabAllowed
        {
            get 
            {
                return ExplorerSettings.ShowActiveWindows;
            }
            set
            {
                // IsActiveTabVisible depends on this setting, so it is notified too.
                ExplorerSettings.ShowActiveWindows = value;
                RaisePropertyChanged("IsActiveTabAllowed");
                RaisePropertyChanged("IsActiveTabVisible");
               
                // When the Active tab becomes hidden, selection moves back to Recent.
                if (!IsActiveTabVisible)
                {
                    // Hiding the tab because the setting was turned off also moves the selection
                    // back to Recent.
                    IsRecentTabSelected = true;
                }
            }
        }

        public bool IsActiveTabVisible
        {
            get
            {
                // Visible only when allowed and at least one protocol or results window is open.
                return IsActiveTabAllowed && HasActiveWindows;
            }
        }

        public bool HasRecentFiles
        {
            get
            {
                return RecentProtocols.HasItems || RecentResults.HasItems;
            }
        }

        public bool HasActiveWindows
        {
            get
            {
                return ActiveProtocols.HasItems || ActiveResults.HasItems;
            }
        }

        public IEnumerable<HyperLinkItemViewModel> NormeRexDesktopInformationLinks { get; }
        
        public IEnumerable<HyperLinkItemViewModel> ProductVideosLinks { get; }
        
        public IEnumerable<HyperLinkItemViewModel> SupportLinks { get; }

        public RelayCommand NewProtocolCommand { get; }

        public RelayCommand NavigateProtocolTabCommand { get; }

        public RelayCommand NavigateResultsTabCommand { get; }

        void OnPackageCollectionChanged(RecentListViewModelBase sender)
        {
            RaisePropertyChanged("HasRecentFiles");
            // With both recent lists empty, the page switches to Active when that tab can be
            // shown. Otherwise the current selection is left as it is.
            if (HasRecentFiles == false)
            {
                if (IsActiveTabVisible)
                {
                    IsActiveTabSelected = true;
                }
            }
        }

        void OnAnalysisWindowCollectionChanged(RecentListViewModelBase sender)
        {
            RaisePropertyChanged("HasActiveWindows");
            RaisePropertyChanged("IsActiveTabVisible");
            
            // Recent files take priority: Active is chosen only when it is allowed, windows are
            // open and no recent files exist. For example, with one recent protocol and two open
            // windows, a tracker refresh still selects Recent.
            if (IsActiveTabAllowed && HasActiveWindows && !HasRecentFiles)
            {
                IsActiveTabSelected = true;
            }
            else
            {
                IsRecentTabSelected = true;
            }
        }

        IEnumerable<HyperLinkItemViewModel> GetNormeRexDesktopInformationLinks()
        {
            // Read once per enumeration; since the list is built once in the constructor, a later
            // license change does not alter the links.
            var hasClsfFeature = LicenseFeatures.HasFeature(NormeRex.PlugIns.Licensing.Features.Research);

            yield return new HyperLinkItemViewModel(Container, "https://vendor.example/desktop", "NormeRex Desktop Home Page");
            // The final true argument routes this item to context help, with the string used as
            // the topic id.
            yield return new HyperLinkItemViewModel(Container, "1000", "What’s New in NormeRex Desktop?", true);
            
            if (hasClsfFeature)
            {
                yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/desktop-training-course.html", "Online Training Course (General)");
                yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/desktop-es-training-course.html", "Online Training Course (Enhanced Security)");
                
                // Licensed users get two training entries and stop here, giving four links in
                // total. Other users fall through to one general entry, giving three.
                yield break;
            }

            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/desktop-training-course.html", "Online Training Course");
        }

        IEnumerable<HyperLinkItemViewModel> GetProductVideosLinks()
        {
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/get-started-with-desktop-(using-the-software)", "Get Started with NormeRex Desktop");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/get-started-with-desktop-(concepts-and-processes)", "Concepts and Processes");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/elisa-analysis-with-desktop", "ELISA Data Analysis");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/best-fit-with-desktop", "Best Fit");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/download-protocols-for-desktop", "Download Protocols from vendor.example");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/reporting-with-desktop-(an-introduction)", "Reporting");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/data-flagging-with-desktop", "Outlier Exclusion (Flagging)");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/multiplex-data-analysis-with-desktop", "Multiplex Data Analysis");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/quality-control-with-desktop", "Quality Control");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/desktop-with-folder-poll", "Folder Poll");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/desktop-enhanced-security-introduction", "Enhanced Security");
            // The optional item sits in the middle so the order stays fixed: 13 links without the
            // feature and 14 with it.
            if (LicenseFeatures.HasFeature(NormeRex.PlugIns.Licensing.Features.RackLayouts))
            {
                yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/desktop-rack-layout-editor", "Rack Layout Editor");    
            }
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/ria-data-analysis-with-desktop", "RIA Data Analysis");
            yield return new HyperLinkItemViewModel(Container, "https://www.vendor.example/video/wizard2-data-import-with-desktop", "WIZARD² Data Import");
        }

        IEnumerable<HyperLinkItemViewModel> GetSupportLinks()
        {
            // A single fixed entry, opened by the operating system like the other web links.
            yield return new HyperLinkItemViewModel(Container, "http://www.vendor.example/contact.aspx", "Contacting Support");
        }

        void NewProtocolCommandExecute()
        {
            var result = ProtocolWizardDialog.Show();
            // A cancelled or failed wizard ends the command with nothing else done.
            if (!result.IsSuccess)
            {
                return;
            }

            // The wizard may create a protocol without asking to launch it, in which case nothing
            // more happens.
            if (result.ShouldLaunchProtocol)
            {
                // The permission check runs first and adds no audit-trail entry. If it fails, the
                // approval check is never reached and the launch is skipped.
                if (!EnhancedSecurity.CanPerformOperation(Operations.LaunchProtocol, addToAuditTrail: false))
                {
                    return;
                }

                // If this check fails, the protocol was still created by the wizard but is not
                // launched.
                if (!ElectronicSignatures.ValidateProtocolApproval(result.ProtocolPath, true))
                {
                    return;
                }    
                
                PackageEditors.LaunchAssayPackage(result.ProtocolPath, result.LaunchArgs);
            }
        }

        void NavigateResultsTabCommandExecute()
        {
            // Navigation uses only the last path segment. For example, a results folder at
            // C:\Data\Results is requested as Results.
            RaiseRequestNavigate(Path.GetFileName(AssayData.ResultsFolderPath));
        }

        void NavigateProtocolTabCommandExecute()
        {
            RaiseRequestNavigate(Path.GetFileName(AssayData.ProtocolsFolderPath));
        }
        
        public override object GetActualConfiguration()
        {
            // Null means the page has no state of its own to save.
            return null;
        }

        public override void ApplyConfiguration(object configuration)
        {
            // The header changes only when the configuration carries an explorer path. Otherwise
            // the existing header is kept.
            if (ConfigurationReader.DesktopExplorerPath(configuration) != null)
            {
                Header = DesktopExplorerConfiguration.Header(configuration);
            }
        }

        /// <summary>
        /// Public so callers can refresh the lists later. Each refresh may raise ItemsRefreshed and
        /// so move the tab selection through the handlers above.
        /// </summary>
        public void UpdateRecentFiles()
        {
            RecentProtocols.RefreshItems();
            RecentResults.RefreshItems();
        }
    }
}
