/*
 * Code-behind for the main ribbon window: it builds one tab per view-model step, keeps the ribbon
 * and backstage in step with the view model, and routes ribbon commands to services resolved from
 * the dependency container. The constructor resolves services, sets the MainWindowViewModel as
 * DataContext and subscribes to its events, so anything that reads ViewModel must run after that
 * assignment. Loaded finishes setup once, guarded by _isPresentationInitialized. When the view
 * model reports its steps, the tabs are rebuilt. Later selection changes move each folder step's
 * FileExplorer into the visible tab's Border and make only the selected tab's content
 * hit-testable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Command;
using NormeRex.Common;
using NormeRex.Desktop.Explorer.Helpers;
using NormeRex.Desktop.Explorer.ViewModels;
using NormeRex.Desktop.QualityControl.Wizard;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.Desktop.Tools;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using SaamMessageType = NormeRex.PlugIns.Saam.SaamMessageType;
using Syncfusion.Windows.Tools.Controls;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;
using CheckBox = System.Windows.Controls.CheckBox;

namespace NormeRex.Desktop.Explorer.Views
{
	public partial class MainWindow : RibbonWindow, System.Windows.Interop.IWin32Window, IMainWindow
	{
		/// <summary>
		/// Flag values for the dwFlags argument of CoInternetSetFeatureEnabled; each is a distinct
		/// power of two so they can be OR-ed, and only SET_FEATURE_ON_PROCESS is passed here.
		/// </summary>
		internal const uint SET_FEATURE_ON_THREAD = 1u;
		internal const uint SET_FEATURE_ON_PROCESS = 2u;
		internal const uint SET_FEATURE_IN_REGISTRY = 4u;
		internal const uint SET_FEATURE_ON_THREAD_LOCALMACHINE = 8u;
		internal const uint SET_FEATURE_ON_THREAD_INTRANET = 16u;
		internal const uint SET_FEATURE_ON_THREAD_TRUSTED = 32u;
		internal const uint SET_FEATURE_ON_THREAD_INTERNET = 64u;
		internal const uint SET_FEATURE_ON_THREAD_RESTRICTED = 128u;

		/// <summary>
		/// Set at the end of OnWindowLoaded so that later Loaded events skip the one-time ribbon,
		/// security and view-model initialization.
		/// </summary>
		private bool _isPresentationInitialized;
		/// <summary>
		/// Source for every service; some are resolved once in the constructor and cached in the
		/// fields below, others are resolved again on each property access.
		/// </summary>
		private readonly IDependencyContainer _container;
		private readonly QualityControlWizard _qualityControlWizard;
		private readonly IAssayData _assayData;
		private readonly INotificationService _popupNotificationService;
		private readonly IReadOnlySettings _readOnlySettings;
		private readonly IFileDialog _fileDialog;
		private readonly ISaamProvider _saamProvider;
		private readonly IMessageBoxManager _messageBoxManager;
		private readonly ILog _log;

		/// <summary>
		/// P/Invoke into urlmon; the HRESULT comes back as an int. The constructor calls it with
		/// feature entry 8, SET_FEATURE_ON_PROCESS and false, turning that entry off for the whole
		/// process, and discards the result.
		/// </summary>
		[DllImport("urlmon.dll", EntryPoint = "CoInternetSetFeatureEnabled")]
		[return: MarshalAs(UnmanagedType.Error)]
		internal static extern int CoInternetSetFeatureEnabled(uint featureEntry, [MarshalAs(UnmanagedType.U4)] uint dwFlags, bool fEnable);

		/// <summary>
		/// The order matters: the log is resolved before anything else, InitializeComponent creates
		/// the named elements used below, and DataContext must be set before the ViewModel property
		/// (a cast of DataContext) is used to subscribe to events.
		/// </summary>
		public MainWindow(IDependencyContainer container)
		{
			// Rejects a null container up front, because every service this window uses is
			// resolved through it.
			if(container == null) throw new ArgumentNullException("container");

			_container = container;

			_log = Container.Resolve<ILog>();
		    _log.Debug("Creating MainWindow");
		    
			// Named elements such as searchTextBox and saamHostControl exist only after this call,
			// so the Ctrl+E binding and BindHost must come after it.
			InitializeComponent();

		    // ReSharper disable once UnusedVariable
		    var integer = CoInternetSetFeatureEnabled(8u, SET_FEATURE_ON_PROCESS, false);
			
			// The handler stays attached for the window's lifetime; OnWindowLoaded returns early
			// after the first run.
			Loaded += OnWindowLoaded;

		    DataContext = container.Resolve<MainWindowViewModel>();

            _qualityControlWizard = container.Resolve<QualityControlWizard>();
            _assayData = container.Resolve<IAssayData>();
            _popupNotificationService = Container.Resolve<INotificationService>();
            _readOnlySettings = container.Resolve<IReadOnlySettings>();
		    _fileDialog = container.Resolve<IFileDialog>();
		    _saamProvider = container.Resolve<ISaamProvider>();
			_messageBoxManager = container.Resolve<IMessageBoxManager>();
            // Raised when the view model has a new set of steps; the handler tears down and
            // rebuilds every tab.
            ViewModel.ViewModelStepsLoaded += ViewModelOnViewModelStepsLoaded;
            ViewModel.Navigated += (vm, s) => this.OnViewModelNavigated(vm,s);
		    ViewModel.UserGroupExistChanged += ViewModelOnUserGroupExistChanged;
		    ViewModel.SupportExpiredViewRequested += ViewModelOnSupportExpiredViewRequested;
		    ViewModel.SupportRestoredViewRequested += ViewModelOnSupportRestoredViewRequested;
			
			// Ctrl+E anywhere in the window moves keyboard focus to the ribbon search box.
			InputBindings.Add
			(
				new InputBinding
				(
					new RelayCommand(()=> {searchTextBox.Focus();}),
					new KeyGesture(Key.E, ModifierKeys.Control)
				)
			);

			SaamProvider.BindHost(saamHostControl);

		    // _delayLimiter is a field initializer, so it already exists here. When it elapses,
		    // the handler goes through the dispatcher and re-enables every tab that
		    // OnTabControlPreviewKeyDown had disabled.
		    _delayLimiter.Elapsed += arg => Dispatcher.Invoke(new Action(() => UpdateTabControlItemsState(false)));
		}

		#region IWin32Window implementation

		/// <summary>
		/// A new WindowInteropHelper is made on each read; before the window's HWND has been
		/// created this returns IntPtr.Zero.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				var interopHelper = new WindowInteropHelper(this);
				return interopHelper.Handle;
			}
		}

		#endregion

		public Window Self
		{
			get { return this; }
		}

		private IDependencyContainer Container
		{
			get { return _container; }
		}

		private MainWindowViewModel ViewModel
		{
			get { return (MainWindowViewModel) DataContext;}
		}

		/// <summary>
		/// Resolved from the container on every access rather than cached.
		/// </summary>
		private ISecurityManagerClient EnhancedSecurity
		{
			get { return Container.Resolve<ISecurityManagerClient>(); }
		}

		private ISecurityConfigurator SecurityConfigurator
		{
			get { return Container.Resolve<ISecurityConfigurator>(); }
		}

		private ISecurityLicenseValidation SecurityLicenseValidation
		{
			get { return Container.Resolve<ISecurityLicenseValidation>(); }
		}

		private IContextHelp ContextHelp
		{
			get { return Container.Resolve<IContextHelp>(); }
		}

		private QualityControlWizard QualityControlWizard
		{
			get { return _qualityControlWizard; }
		}

		private IAssayData AssayData
		{
			get { return _assayData; }
		}

		private INotificationService PopupNotificationService
		{
			get { return _popupNotificationService; }
		}

		private IReadOnlySettings ReadOnlySettings
		{
			get { return _readOnlySettings; }
		}

		private IFileDialog FileDialog
		{
			get { return _fileDialog; }
		}

		private ISaamProvider SaamProvider
		{
			get { return _saamProvider; }
		}

		private IMessageBoxManager MessageBoxManager
		{
			get { return _messageBoxManager; }
		}

		private INormeRexDesktopLocations NormeRexDesktopLocations
		{
			get { return Container.Resolve<INormeRexDesktopLocations>(); }
		}

		private IFolderPollLocations FolderPollLocations
		{
			get { return Container.Resolve<IFolderPollLocations>(); }
		}

		private ILicenseFeatures LicenseFeatures
		{
			get { return Container.Resolve<ILicenseFeatures>(); }
		}

		private IRecentItems RecentItems
		{
			get { return Container.Resolve<IRecentItems>(); }
		}

		private IPrimitiveStorage PrimitiveStorage
		{
			get { return Container.Resolve<IPrimitiveStorage>(); }
		}

		private ILog Log
		{
			get { return _log; }
		}

		private void ViewModelOnSupportExpiredViewRequested(object sender, EventArgs eventArgs)
		{
			// Removing before adding leaves exactly one subscription, even if the expired request
			// is raised more than once.
			ribbon.BackStageClosing -= OnRibbonBackStageClosingCancelation;
			ribbon.BackStageClosing += OnRibbonBackStageClosingCancelation;

			// Security, administration and licensing tabs are hidden while support is expired, and
			// the backstage is forced open; the cancel handler then keeps it from closing.
			securityRibbonTab.Visibility =
				administrationRibbonTab.Visibility =
				licensingRibbonTab.Visibility = Visibility.Collapsed;
		
			ribbon.ShowBackStage();
		}

		private void ViewModelOnSupportRestoredViewRequested(object sender, EventArgs eventArgs)
		{
			// Only lifts the closing block and restores the tabs; the backstage stays open until
			// the user closes it.
			ribbon.BackStageClosing -= OnRibbonBackStageClosingCancelation;
			securityRibbonTab.Visibility =
				administrationRibbonTab.Visibility =
				licensingRibbonTab.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Cancelling every closing attempt pins the backstage open for as long as this handler is
		/// subscribed.
		/// </summary>
		private void OnRibbonBackStageClosingCancelation(object o, CancelEventArgs args)
		{
			args.Cancel = true;
		}

		private void ViewModelOnUserGroupExistChanged(object sender,
			SecurityManagerViewModel.UserGroupExistsEventArgs userGroupExistsEventArgs)
		{
			// When the group exists, any earlier warning is removed; otherwise the same
			// notification key is displayed, so the warning appears at most once under that key.
			if (userGroupExistsEventArgs.UserGroupExists)
			{
				SaamProvider.Remove(KnownNotifications.UserGroupIsNotConfigured);
				return;
			}

			SaamProvider.Display
			(
				KnownNotifications.UserGroupIsNotConfigured,
				SaamMessageType.Warning,
				false,
				false,
				"Your account has not been configured to use NormeRex Desktop. Please contact your system administrator to gain secure access to the software."
			);
		}

		private void OnViewModelNavigated(MainWindowViewModel viewModel, StepViewModelBase step)
		{

		}

		private void OnWindowLoaded(object sender, RoutedEventArgs e)
		{
			Common.Logger.Debug("OnMainWindowLoaded");
			
			// Loaded can fire again, for example when the window is re-added to a visual tree; the
			// flag keeps this setup to a single run.
			if(_isPresentationInitialized) return;

			Common.Logger.Debug("Initialization started.");

		    // Machine-level setting read with a default of false, so quick access toolbar
		    // customization stays off unless it is explicitly enabled.
		    ribbon.IsQATCustomizationEnabled = PrimitiveStorage.Machine.MAD.GetBool("EnableQATCustomization", false);
			ribbonBar.Visibility = ReadOnlySettings.DisableInternetAccess ? Visibility.Collapsed : Visibility.Visible;
			// With security enabled the backstage opens on its first page (index 0), otherwise on
			// the second (index 1).
			ribbon.BackStage.SelectedIndex = ViewModel.IsSecurityEnabled ? 0 : 1;
			EnhancedSecurity.Register(this);
			ViewModel.Initialize();
			// Set only after ViewModel.Initialize returns, so if anything above throws, the next
			// Loaded event retries the whole setup.
			_isPresentationInitialized = true;
		}

		/// <summary>
		/// Rebuilds the step tabs between BeginInit and EndInit so the tab control handles the
		/// whole batch of changes at once.
		/// </summary>
		private void ViewModelOnViewModelStepsLoaded(object sender, EventArgs e)
		{	
			stepTabControl.BeginInit();

			// Folder tabs hold a step's FileExplorer inside a Border. Clearing the Border first
			// releases the explorer from its parent, because a WPF element can have only one
			// parent and it must be attachable again.
			foreach (var oldTab in stepTabControl.Items.OfType<TabItemExt>())
			{
				var oldBorder = oldTab.Content as Border;
				if (oldBorder != null && oldTab.DataContext is FolderStepViewModel)
					oldBorder.Child = null;
			}

			stepTabControl.Items.Clear();

		    // One binding instance is shared by all tabs; each tab resolves it against its own
		    // DataContext, the step, so a step whose IsVisible is false gets a collapsed tab.
		    var binding = new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() };

		    var headerTemplate = CreateTabItemHeaderTemplate();

			// The header template shows the step's TabName. A step of any type not matched below
			// gets a tab with no content.
			foreach (var step in ViewModel.Steps)
            {
                var tab = new TabItemExt
                {
                    Header = step,
                    HeaderTemplate = headerTemplate,
                    DataContext = step
                };

                // ReSharper disable once UnusedVariable
                var expr = tab.SetBinding(VisibilityProperty, binding);
     
                if (step is WelcomeStepViewModel)
                {
                    tab.Content = Container.Resolve<WelcomePageControl>();
                }
                else if(step is NivoStepViewModel)
                {
                    tab.Content = Container.Resolve<NivoPageControl>();
                }
                else if(step is FolderStepViewModel)
                {
                    // Folder tabs start with an empty Border; TabControl_OnSelectedIndexChanged
                    // puts the FileExplorer in only while that tab is selected.
                    tab.Content = new Border { BorderThickness = new Thickness(0) };
                }
                else if(step is SearchResultsStepViewModel)
                {
                    tab.Content = new SearchResultsControl();
                }

                // ReSharper disable once UnusedVariable
                var rez = stepTabControl.Items.Add(tab);
            }

		    // ReSharper disable once UnusedVariable
		    var reslt = stepTabControl.SetBinding(Selector.SelectedIndexProperty, new Binding("SelectedStepIndex") { Mode = BindingMode.TwoWay });
			// The two-way SelectedIndex binding to SelectedStepIndex is set after all tabs are
			// added, so the bound index refers to the new items.
			stepTabControl.EndInit();
		}

		/// <summary>
		/// Builds the header template in code: a Grid with one 100-wide, size-14, vertically
		/// centred TextBlock bound to TabName.
		/// </summary>
		private DataTemplate CreateTabItemHeaderTemplate()
		{
		    var result = new DataTemplate
		    { 
		        VisualTree = new FrameworkElementFactory(typeof (Grid)) 
		    };
		    
			var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
			textBlockFactory.SetValue(WidthProperty, 100.0);
			textBlockFactory.SetValue(FontSizeProperty, 14.0);
			textBlockFactory.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
			textBlockFactory.SetBinding(TextBlock.TextProperty, new Binding("TabName"));
			result.VisualTree.AppendChild(textBlockFactory);

			return result;
		}

		private void OnBrowseButtonClick(object sender, RoutedEventArgs e)
		{
            // The edit is logged to the audit trail before the folder dialog opens, so it is
            // recorded even when the user cancels.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.Edit);

			var dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.ShowNewFolderButton = true;
            dialog.SelectedPath = ViewModel.DataRootFolderPath;
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The view model decides whether the chosen folder is accepted; the window applies no
            // check of its own.
            ViewModel.TrySetAssayDataRootPath(dialog.SelectedPath);
		}

		private void OnNormeRexSearchRibbonTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
            // The placeholder shows only while the search box is empty; typing one character hides
            // it.
            searchPlaceholderText.Visibility =
                searchTextBox.Text.Length > 0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
		}

        /// <summary>
        /// async void so the key handler returns at once; only the Return key starts a search.
        /// </summary>
        private async void NormeRexSearchRibbonTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                await PerformDownloadAndSearch();
            }
        }

		/// <summary>
		/// Opens the backstage's licence page, where the licence is activated, deactivated, updated
		/// or upgraded.
		/// </summary>
		private void LicenseRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			licenseTabItem.IsSelected = true;
		}

		private void HelpChmRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			ContextHelp.ShowTopic(string.Empty, this);
		}

		private void HelpPdfRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			var helpPath = Path.Combine(NormeRexDesktopLocations.InstallationFolder, "Help", "NormeRex Desktop User's Guide.pdf");
			if (!File.Exists(helpPath))
			{
				Common.Logger.Error("Unable to find the help file " + helpPath);
				return;
			}

			Process.Start(helpPath);
		}

		private void RequestProtocolRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			PerformRequestProtocol();
		}

		private void PerformRequestProtocol()
		{
			// Opened modally with this window as owner, so the main window is blocked until it
			// closes.
			var requestProtocolWindow = (Window) Container.Resolve<RequestProtocolWindow>();
			requestProtocolWindow.Owner = this;
			var dialogResult = requestProtocolWindow.ShowDialog();
		}

		/// <summary>
		/// A failed download shows a warning and stops. A successful search with a non-null, empty
		/// protocol list offers to request a protocol. A null list or a non-empty list does nothing
		/// more here.
		/// </summary>
		private async Task PerformDownloadAndSearch()
		{
			var result = await ViewModel.PerformSearchAsync();
			if (!result.Result)
			{
				MessageBoxManager.Show("Unable to download assay information. Please check your internet connection and try again.", 
					"Warning", 
					MessageBoxButton.OK, 
					MessageBoxImage.Warning,
					this);	
				return;
			}

			if (result.Result && result.Protocols != null && !result.Protocols.Any())
			{
				var dialogResult = MessageBoxManager.Show("There are currently no assays available matching your search. Would you like to request a protocol for this assay?",
					"Information",
					MessageBoxButton.YesNo,
					MessageBoxImage.Information,
					this);

				if (dialogResult == MessageBoxResult.Yes)
				{
					PerformRequestProtocol();
				}
			}
		}

        private async void SearchRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
			await PerformDownloadAndSearch();
        }

	    private void LaunchAnalysisLauncherRibbonButton_OnClick(object sender, RoutedEventArgs e)
	    {
	        LaunchLauncher("NormeRex.Desktop.Analysis.Launcher.exe", "Analysis Launcher");
	    }

        private void LaunchCertificateValidatorRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            LaunchLauncher("NormeRex.Desktop.DataCertification.Validator.exe", "Certificate Validator");
        }

	    /// <summary>
	    /// Resolves the executable inside the installation folder. A missing file is logged and
	    /// shown as a warning popup, a successful start is shown as an information popup, and any
	    /// exception from starting is caught, logged and shown as a warning.
	    /// </summary>
	    private void LaunchLauncher(string exename, string friendlyName)
	    {
	        Logger.Debug("Launching " + exename);
	        var path = Path.Combine(NormeRexDesktopLocations.InstallationFolder, exename);
	        if (!File.Exists(path))
	        {
	            Logger.Error("Failed to locate " + path + ".");
	            PopupNotificationService.Show("Failed to locate " + friendlyName + ".",
	                "NormeRex Desktop",
	                NotificationType.Warning);
	            return;
	        }

	        try
	        {
                var startInfo = new ProcessStartInfo { FileName = path };
	            var process = new Process
	            {
	                StartInfo = startInfo,
	                EnableRaisingEvents = true
	            };

	            process.Start();
                Logger.Debug("Launched " + exename);

                PopupNotificationService.Show("Launching " + friendlyName + "...",
                    "NormeRex Desktop",
                    NotificationType.Information);
	        }
	        catch (Exception ex)
	        {
	            Logger.Error("Failed to launch " + friendlyName + " application. Unexpected exception occurred.", ex);
	            PopupNotificationService.Show("Failed to launch " + friendlyName + ".",
	                "NormeRex Desktop",
	                NotificationType.Warning);
	        }
	    }

	    private void LaunchFolderPollRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            // If the Folder Poll installation folder is missing, a SAAM warning is shown whose
            // link opens the download page and removes that same notification.
            if (!Directory.Exists(FolderPollLocations.InstallationFolder))
            {
                SaamProvider.Display
                (
                    KnownNotifications.FolderPollNotInstalled,
                    SaamMessageType.Warning,
                    true,
                    false,
                    "The Folder Poll application is not currently installed. Please visit <a>www.vendor.example/folder-poll</a> to obtain Folder Poll.",
                    new LinkAction(x =>
                    {
                        Process.Start(new ProcessStartInfo("www.vendor.example/folder-poll"));
                        SaamProvider.Remove(KnownNotifications.FolderPollNotInstalled);
                    })
                );
                return;
            }
            
            var path = Path.Combine(FolderPollLocations.InstallationFolder, "FolderPoll.Manager.exe");
            // A missing executable inside an existing installation folder is only logged; the user
            // sees no message.
            if (!File.Exists(path))
            {
                Logger.Error("Failed to locate Folder Poll executable.");
                return;
            }
            try
            {
                // The runas verb asks Windows for elevation. If the user declines the prompt,
                // Process.Start throws a Win32Exception, which is logged without a popup.
                var startInfo = new ProcessStartInfo { FileName = path, Verb = "runas" };
                var process = new Process
                {
                    StartInfo = startInfo,
                    EnableRaisingEvents = true
                };

                process.Start();
            }
            catch(Win32Exception ex)
            {
                Logger.Error("Failed to launch Folder Poll application. UAC access failed.", ex);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to launch Folder Poll application. Unexpected exception occurred.", ex);
                PopupNotificationService.Show("Failed to launch Folder Poll Manager.",
                    "NormeRex",
                    NotificationType.Warning);
            }
        }

		private void Ribbon_OnBackStageOpened(object sender, EventArgs e)
		{
			// Hidden, not collapsed, while the backstage is open, so the tab control keeps its
			// layout space.
			stepTabControl.Visibility = Visibility.Hidden;
		}

		private void Ribbon_OnBackStageClosed(object sender, EventArgs e)
		{
			stepTabControl.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Home or End would otherwise jump across tabs. All tabs but the selected one are disabled
		/// and the delay is restarted; pressing again within the delay pushes re-enabling back.
		/// </summary>
		private void OnTabControlPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Home || e.Key == Key.End)
			{
                UpdateTabControlItemsState(true);

                _delayLimiter.Restart(null);
			}
		}

        /// <summary>
        /// Constructed with 50; each Restart starts the delay over, and its Elapsed handler, wired
        /// in the constructor, re-enables the tabs.
        /// </summary>
        private readonly DelayOperationEngine _delayLimiter = new DelayOperationEngine(50);

	    private void UpdateTabControlItemsState(bool isEnabled)
	    {
	        foreach (var tabItemExt in GetTabControlItems())
	        {
	            // With isEnabled true, only the selected tab stays enabled. With false, every tab
	            // is enabled. For three tabs with the second selected, true gives disabled,
	            // enabled, disabled.
	            tabItemExt.IsEnabled = isEnabled ? tabItemExt.IsSelected : true;
	        }
	    }

	    private IEnumerable<TabItemExt> GetTabControlItems()
	    {
	        // Searches the visual tree, so this yields only tabs that are currently realized in
	        // it.
	        return stepTabControl.FindVisualTreeElements<TabItemExt>();
	    }
		
		private void DataRootFolderPath_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// An existing folder is opened through the shell and the event marked handled;
			// otherwise an error box names the missing path.
			if (Directory.Exists(e.Uri.LocalPath))
			{
				Process.Start(new ProcessStartInfo(e.Uri.LocalPath));
				e.Handled = true;
				return;
			}

			var message = string.Format("{0} does not exist. Please provide a valid assay data folder root.", e.Uri.LocalPath);
			var result = MessageBoxManager.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
		}

		private void TabControl_OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Logs the change, then makes only the new tab's content hit-testable so hidden tabs
			// cannot take mouse input.
			var oldIndex = (int)e.OldValue;
			var newIndex = (int)e.NewValue;
			Logger.Debug(string.Format("Changing selected tab from {0} to {1}.", oldIndex, newIndex));

			TabItemExt oldContent = GetTabItemExt(oldIndex);
			TabItemExt newContent = GetTabItemExt(newIndex);

			foreach (TabItemExt tabItemExt in GetTabControlItems())
			{		
				FrameworkElement control = tabItemExt.Content as FrameworkElement;
				if (control != null)
					control.IsHitTestVisible = tabItemExt == newContent;
			}

			// The old folder tab gives up its FileExplorer before the new one takes its own, so an
			// explorer never sits in two Borders.
			if (oldContent?.DataContext as FolderStepViewModel != null)
			{
				((Border)oldContent.Content).Child = null;
			}

			if (newContent?.DataContext as FolderStepViewModel != null)
			{
				((Border)newContent.Content).Child = ((FolderStepViewModel)newContent.DataContext).FileExplorer;
			}
		}

		/// <summary>
		/// Returns null for out-of-range indexes such as -1 when nothing is selected, which the
		/// null-conditional checks in the caller depend on.
		/// </summary>
		private TabItemExt GetTabItemExt(int index)
		{
			if (index >= 0 && index < stepTabControl.Items.Count)
				return stepTabControl.Items[index] as TabItemExt;

			return null;
		}

		private void ClearHistoryRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Both protocol and results history are cleared before the single confirmation popup.
			RecentItems.Clear(ItemType.Protocol);
			RecentItems.Clear(ItemType.Results);

			// ReSharper disable once UnusedVariable
			var note = PopupNotificationService.Show("List of recently used files is empty.", 
				"File History Cleared",
				NotificationType.Information);
		}

        private void QualityControlNewRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            var result = QualityControlWizard.NewQualityControlWizard(CreateQcWizardSettings());
            // A null result from the wizard is treated like a cancel, and nothing is audited.
            if (result == null)
            {
                // ignore
                return;
            }

		    // An audit entry with the file path is written only when the wizard succeeded and also
		    // saved a file.
		    if (result.IsSuccess)
		    {
		        if (result.IsSaved)
		        {
		            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditQCFile,
		                "QC Settings file created: " + result.QcFilePath);
		        }
		    }
		}

        private QualityControlWizardSettings CreateQcWizardSettings()
        {
            var selectedResultsFiles = ViewModel.GetSelectedResultsFiles();
            var qCDataSource = CreateQCDataSource(selectedResultsFiles);
            return new QualityControlWizardSettings(this, qCDataSource);
        }

        /// <summary>
        /// Chooses the QC input from the selected results. With none, every file in the results
        /// folder is used (pattern "*"). With one, for example C:\R\run1.csv, its folder C:\R with
        /// pattern "run1*" is used, which also picks up siblings sharing that stem. With two or
        /// more, exactly those files are used.
        /// </summary>
        private QualityControlDataSource CreateQCDataSource(IReadOnlyList<string> selectedResultsFiles)
        {
            if (selectedResultsFiles == null || selectedResultsFiles.Count == 0)
            {
                // -- load all files in the client results folder.
                return QualityControlDataSource.FromFolder(AssayData.ResultsFolderPath, "*");     
            }

            if (selectedResultsFiles.Count == 1)
            {
                // -- a specific file.
                return
                    QualityControlDataSource.FromFolder(Path.GetDirectoryName(selectedResultsFiles[0]),
                        Path.GetFileNameWithoutExtension(selectedResultsFiles[0]) + "*");
            }

            // -- all selected files.
            return QualityControlDataSource.FromFiles(selectedResultsFiles);
        }

        private void QualityControlOpenRibbonButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The audit entry is written before the file dialog, so it is recorded even when the
            // user cancels.
            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditQCFile);

            string selectedFile;
            if (!TryGetSelectedQcSettingsFile(out selectedFile))
            {
                // -- ignore
                return;
            }

            // An empty list makes the data source the whole results folder, whatever is selected
            // in the explorer.
            var settings = new QualityControlWizardSettings(this, CreateQCDataSource(/* empty list */ new string[0]));
            var result = QualityControlWizard.OpenExistingQualityControlWizard(selectedFile, settings);
            if (result == null)
            {
                return;
            }

            // Propagate the result of the QC Settings Wizard.
		    if (result.IsSuccess)
		    {
		        if (result.IsSaved)
		        {
		            EnhancedSecurity.AddAuditTrailEntryOperation(Operations.EditQCFile, "QC Settings file edited: " + result.QcFilePath);
		        }
		    }
		}

        private bool TryGetSelectedQcSettingsFile(out string selectedFile)
        {
            const string filter = "Quality Control Files (*.qc.xml)|*.qc.xml";

            // The dialog starts in the QC folder and lists only *.qc.xml files; false means the
            // user cancelled.
            if (!FileDialog.TryOpenFile(AssayData.QualityControlFolderPath, out selectedFile, this, filter))
            {
                // -- canceled
                return false;
            }
            return true;
        }
        
	    private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
	        RestrictWindowSizeToFitScreen();
		}

        /// <summary>
        /// Clamps minimum and current size to the maximized primary screen. For example, MinWidth
        /// 1400 on a screen whose maximized width is 1382 becomes 1382, and the width is then
        /// capped the same way.
        /// </summary>
        private void RestrictWindowSizeToFitScreen()
        {
            var screenHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            var screenWidth = SystemParameters.MaximizedPrimaryScreenWidth;

            if (MinWidth > screenWidth)
            {
                // -prevent minimum width from exceeding the display width.
                MinWidth = screenWidth;
            }

            if (MinHeight > screenHeight)
            {
                // -prevent minimum height from exceeding the display height.
                MinHeight = screenHeight;
            }

            if (Height > screenHeight)
            {
                // -prevent height from exceeding the display height.
                Height = screenHeight;
            }

            if (Width > screenWidth)
            {
                // -prevent width from exceeding the display width.
                Width = screenWidth;
            }
        }

        private void OnWorkOutFolderNavigate(object sender, RoutedEventArgs routedEventArgs)
        {
            // Opens Explorer only when the shared folder exists; otherwise the click does nothing.
            if (Directory.Exists(ViewModel.WorkOutSharedFolderPath))
            {
                Process.Start("explorer", ViewModel.WorkOutSharedFolderPath);
            }
        }
		
		private void OnExitButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OnLogOutExitButtonClick(object sender, RoutedEventArgs e)
		{
			// Logging out is delegated to the App instance; if the current application is not an
			// App, the click does nothing.
			var enhancedSecurityApp = Application.Current as App;
			if (enhancedSecurityApp == null)
			{
				return;
			}

			enhancedSecurityApp.LogOut();
		}

		private void EnableSecurityRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Without the EnhancedSecurity licence feature, the licensing notice is shown and the
			// setup wizard is not launched.
			if (!LicenseFeatures.HasFeature(Features.EnhancedSecurity))
			{
				SecurityLicenseValidation.NotifyEnhancedSecurityNotLicensed();
				return;
			}

			// ReSharper disable once UnusedVariable
			var note = PopupNotificationService.Show("Launching Security Setup Wizard", 
				"Launching Security", 
				NotificationType.Information);

			var dummyResult = SecurityConfigurator.LaunchSecuritySetup(false, false);
		}

		private void SecurityConfigurationRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// ReSharper disable once UnusedVariable
			var note = PopupNotificationService.Show("Launching Security Setup Wizard",
				"Launching Security",
				NotificationType.Information);

			var dummyResult = SecurityConfigurator.LaunchSecuritySetup(false, false);
		}

        private void SecurityConfigurationSummaryRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// ReSharper disable once UnusedVariable
			var note = PopupNotificationService.Show("Launching Configuration Summary",
				"Launching Summary",
				NotificationType.Information);

			SecurityConfigurator.LaunchSecurityConfigurationSummary(false, false);
		}


        private void SecurityManagementRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// ReSharper disable once UnusedVariable
			var note = PopupNotificationService.Show("Launching Security Management",
				"Launching Security",
				NotificationType.Information);

			SecurityConfigurator.LaunchSecurityManagement(false, false, "/sn");
		}

		private void MainWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The ribbon and its backstage are given the new context explicitly, so their bindings
			// follow the window when its view model is replaced.
			ribbon.DataContext = e.NewValue;
			ribbon.BackStage.DataContext = e.NewValue;
		}

		private void ConfigBackupButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Any failure to start the backup application is logged and its message shown in a
			// warning box titled with the window title.
			try
			{
				Process.Start(NormeRexDesktopLocations.SecurityBackupAppPath);
			}
			catch (Exception ex)
			{
				Logger.Error(ex.Message, ex);
				MessageBoxManager.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}

		public void ApplyCustomizations()
		{
            ViewModel.ApplyCustomizations();
		}
	}
}
