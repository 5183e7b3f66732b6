/*
 * Runs the main analysis window: on load it reads per-user and machine settings, subscribes to
 * view-model and data hub events, and arranges the dashboard, properties, events, flags, notes and
 * logs panels. Ribbon toggles and panel close buttons write their state back into local settings,
 * and size-change handlers save widths and heights so the next load restores them. A window resize
 * hides the docking manager and restarts a delay engine; when it elapses, OperationEvent
 * recomputes the column widths on the dispatcher. Long operations go through a registered visual
 * operation manager that blocks the ribbon, shows a popup owned by this window, and later closes
 * it and unblocks. Closing is cancelled at first, passed through an unsaved-changes prompt, and
 * finished by shutting the application down.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using NormeRex;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Data;
using NormeRex.Desktop;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.Desktop.Analysis.Views;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Tools;
using NormeRex.MatrixTransform.EditorControl;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Saam;
using Syncfusion.Windows.Tools.Controls;
using Application = System.Windows.Application;
using IMessageBoxManager = NormeRex.PlugIns.Desktop.IMessageBoxManager;
using IDiWindow = NormeRex.Desktop.Controls.IDiWindow;
using Native = NormeRex.Desktop.Native;

namespace ImportWizard
{
	internal partial class MainWindow2 : RibbonWindow, System.Windows.Forms.IWin32Window, IDiWindow, IHasContainer, IMainWindow
	{
		/// <summary>
		/// Minimum width of the events column. When the properties panel is visible and the window
		/// is narrower than OptimalWindowMinWidth, OperationEvent lowers it by the shortfall: at
		/// 1100 wide it becomes 340 - 160 = 180, and at 900 wide Math.Max clamps 340 - 360 to 0.
		/// </summary>
		private const int EventEditorMinWidth = 340;
		private const int OptimalWindowMinWidth = 1260;
		private const int PropertiesEditorMinWidth = 420;
		/// <summary>
		/// Subtracted from the window width together with the side column before the remaining
		/// width is split between dashboard and editor columns.
		/// </summary>
		private const int WidthMinDistance = 18;
		/// <summary>
		/// Used both as the open width and minimum of the flags panel column and as the minimum of
		/// the flags column next to the preview.
		/// </summary>
		private const double FlagViewWidth = 300d;

		private readonly IDependencyContainer _container;
		private readonly PackageContent _package;
		/// <summary>
		/// Set at the end of the first OperationEvent pass that gets past its width check; until
		/// then the properties panel and events editor size handlers save nothing, so early layout
		/// passes cannot overwrite stored widths.
		/// </summary>
		private bool InitialDockingPositionsEstablished;
		/// <summary>
		/// While true, the next properties panel size event is ignored; the handler clears it after
		/// every event.
		/// </summary>
		private bool PropertyPanelSizeInitializationInProgress;
		private bool FlagsPanelSizeInitialized;
		/// <summary>
		/// Suppresses saving one flags panel size change; SetScriptsPanelWidth raises it around its
		/// own width assignment and leaves it raised after the first opening so the following size
		/// event is skipped too.
		/// </summary>
		private bool FlagsPanelSizeInitializationInProgress;
		private bool _closeImmediately;
		/// <summary>
		/// Star weight the flags column had before UpdatePreviewPlacement collapsed it to zero,
		/// restored when the preview returns to the content host; starts at one star.
		/// </summary>
		private double _lastFlagsColumnWidth = 1d;
		/// <summary>
		/// Debounces layout work after window resizes; OnLayoutRootSizeChanged restarts it and its
		/// Elapsed event runs OperationEvent.
		/// </summary>
		private readonly DelayOperationEngine _delayOperationEngine = new DelayOperationEngine(400d);

		public MainWindow2(IDependencyContainer container)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			_container = container;
			// The package is resolved once and kept, while the other services below are resolved
			// from the container on every access.
			_package = container.Resolve<PackageContent>();

			InitializeComponent();

			// Elapsed is forwarded through Dispatcher.Invoke so OperationEvent reads and sets the
			// grid columns on the window's own thread.
			_delayOperationEngine.Elapsed += _delayOperationEngineOnElapsed;
			Loaded += OnLoaded;
		}

		public IntPtr Handle
		{
			get
			{
				// A new interop helper is made on every call; its Handle is zero until the
				// window's native source exists.
				var helper = new WindowInteropHelper(this);
				return helper.Handle;
			}
		}

		public IDependencyContainer Container
		{
			get { return _container; }
		}

		public Window Self
		{
			get { return this; }
		}

		/// <summary>
		/// Each service property resolves from the container on every read, so every one of these
		/// types must be registered before the window loads.
		/// </summary>
		private AnalysisViewModel ViewModel
		{
			get { return Container.Resolve<AnalysisViewModel>(); }
		}

		private AssayProtocolDataHub DataHub
		{
			get { return Container.Resolve<AssayProtocolDataHub>(); }
		}

		private ISecurityManagerClient Security
		{
			get { return Container.Resolve<ISecurityManagerClient>(); }
		}

		private ISaamProvider SaamProvider
		{
			get { return Container.Resolve<ISaamProvider>(); }
		}

		private INotificationService PopupNotificationService
		{
			get { return Container.Resolve<INotificationService>(); }
		}

		private ILocalSettingsProvider LocalSettingsProvider
		{
			get { return Container.Resolve<ILocalSettingsProvider>(); }
		}

		private IMessageBoxManager MessageBoxManager
		{
			get { return Container.Resolve<IMessageBoxManager>(); }
		}

		private ILicenseValidator LicenseValidator
		{
			get { return Container.Resolve<ILicenseValidator>(); }
		}

		private IPrimitiveStorage PrimitiveStorage
		{
			get { return Container.Resolve<IPrimitiveStorage>(); }
		}

		private UnsavedChangesPrompt ShutdownPersistence
		{
			get { return Container.Resolve<UnsavedChangesPrompt>(); }
		}

		private IContextHelp ContextHelp
		{
			get { return Container.Resolve<IContextHelp>(); }
		}

		private IPopupControllerFactory PopupControllerFactory
		{
			get { return Container.Resolve<IPopupControllerFactory>(); }
		}

		private ILog Log
		{
			get { return Container.Resolve<ILog>(); }
		}

		private PackageContent Package
		{
			get { return _package; }
		}

		private void _delayOperationEngineOnElapsed(object obj)
		{
			Dispatcher.Invoke(OperationEvent);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Registered first so operations started from anything set up below can already find
			// the manager in the container.
			RegisterVisualOperationManager();

			// Quick access toolbar customization comes from machine-level storage and is off
			// unless the key is set.
			ribbon.IsQATCustomizationEnabled =
		PrimitiveStorage.Machine.MAD.GetBool("EnableQATCustomization", false);

			developerTab.Visibility = LocalSettingsProvider.IsCurrentUserDeveloper ? Visibility.Visible : Visibility.Collapsed;

			// Non-developers also lose the developer row's height and the XML editor, not just the
			// tab.
			if (!LocalSettingsProvider.IsCurrentUserDeveloper)
			{
				developerRow.Height = new GridLength(0);
				xmlEditorControl.Visibility = Visibility.Collapsed;
			}

			SaamProvider.BindHost(saamHostControl);

			ConfigureViewModel();

			propertiesToggleButton.Visibility = ViewModel.PropertiesPanelAvailable ? Visibility.Visible : Visibility.Collapsed;
			// The flags toggle is shown only when the run details hold at least one flagged point
			// or position.
			flagsToggleButton.Visibility = RunDetailsHelpers.GetFlaggedPointsAndPositions(ViewModel.DataHub.GetRunDetails()).Any() ? Visibility.Visible : Visibility.Collapsed;

			// Each stored toggle state is combined with what the current view model allows, so a
			// panel saved as open stays closed when, for example, logs are unsupported or protocol
			// mode is active.
			propertiesToggleButton.IsChecked = ViewModel.PropertiesPanelAvailable && LocalSettingsProvider.ShowPropertiesPanel;
			notesToggleButton.IsChecked = LocalSettingsProvider.ShowNotesPanel;
			flagsToggleButton.IsChecked = LocalSettingsProvider.ShowFlagsPanel;
			logsToggleButton.IsChecked = ViewModel.IsLogSupported && !ViewModel.IsInProtocolMode && LocalSettingsProvider.ShowLogsPanel;

			propertiesMaximizeButton.IsChecked = LocalSettingsProvider.PropertyPanelMaximized;
			eventsMaximizeButton.IsChecked = LocalSettingsProvider.EventPanelMaximized;
			// Events editor layout is applied only when the editor is shown; otherwise the stored
			// maximized state waits until ViewModelOnPropertyChanged sees it become visible.
			if (ViewModel.EventScriptEditorVisible)
			{
				ChangeEventEditorState(LocalSettingsProvider.EventPanelMaximized);
			}

			// The flags panel opens only when the user left it open and the toggle is visible,
			// i.e. flags exist.
			ChangeFlagsPanelState(LocalSettingsProvider.ShowFlagsPanel && flagsToggleButton.IsVisible);

			// Docked heights are restored from the values NotesPanel_OnSizeChanged and
			// LogsPanel_OnSizeChanged stored earlier.
			DockingManager.SetDesiredHeightInDockedMode(logsPanel, LocalSettingsProvider.LogsPanelHeight);
			DockingManager.SetDesiredHeightInDockedMode(notesPanel, LocalSettingsProvider.NotesPanelHeight);

			UpdateNotesPanelVisibility(notesPanel, LocalSettingsProvider.ShowNotesPanel);

			UpdateViewContent();

			// False here means logs visibility follows only log support and mode, not a user
			// request.
			PlateLayoutVersionChanged(false);

			// Click, SizeChanged and ElementHidden handlers are attached only after the initial
			// panel states above are applied, so restoring or closing panels here does not write
			// back into settings or flip toggles.
			ConfigureViews();

			AttachShutdownBehavior();

			RemoveUnusedPropertyEditor();
		}

		/// <summary>
		/// Keeps just one of the two property editors in propertyEditorPanel: the XML editor when
		/// the matrix transform editor is unavailable, otherwise the matrix transform editor.
		/// Bindings are cleared before removal so the removed control stops following the data
		/// context.
		/// </summary>
		private void RemoveUnusedPropertyEditor()
		{
			if (!ViewModel.MatrixTransformEditorAvaliable)
			{
				BindingOperations.ClearAllBindings(matrixTransformEditor);
				propertyEditorPanel.Children.Remove(matrixTransformEditor);
				return;
			}

			BindingOperations.ClearAllBindings(xmlPropertyEditor);
			propertyEditorPanel.Children.Remove(xmlPropertyEditor);
		}

		private void RegisterVisualOperationManager()
		{
			// The manager is put into the container so other code can resolve it and report
			// operation start and end to this window.
			VisualOperationManager<IPopupController<GearsWindow>> gmManager = new VisualOperationManager<IPopupController<GearsWindow>>();
			// The manager calls its handlers from the thread pool and waits for them.
			gmManager.RegisterHandlers(
				() => HandleTaskStartedAsync().GetAwaiter().GetResult(),
				popupController => HandleTaskCompletedAsync(popupController).GetAwaiter().GetResult());
			Container.RegisterInstance(typeof(VisualOperationManager<IPopupController<GearsWindow>>), gmManager);
		}

		/// <summary>
		/// Runs on the caller's thread, not the UI thread. It blocks the UI and snapshots the
		/// window's position synchronously at Send priority, then builds and shows the popup
		/// through the factory, makes this window its native owner, and returns the controller. It
		/// returns null when no position snapshot was taken or any step throws.
		/// </summary>
		private async Task<IPopupController<GearsWindow>> HandleTaskStartedAsync()
		{
			// Written inside the dispatcher lambda and read after Invoke returns, which is
			// possible because Invoke waits for the lambda.
			WindowSpaceAndPlaceModel? owner = null;

			Dispatcher.Invoke(() =>
			{
				BlockUi();

				//grab data about the current owner in this thread
				owner = WindowSpaceAndPlaceModel.FromWindow(this);
			}, DispatcherPriority.Send);

			try
			{
				if (!owner.HasValue)
					return null;

				// Passed to the factory so the popup is built from the snapshot taken on the UI
				// thread rather than by reading this window from another thread.
				GearsWindow CreateGearsWindow()
				{
					return HandleGearsWindowRequested(owner.Value);
				}

				IPopupController<GearsWindow> popupController =
					PopupControllerFactory.Create(CreateGearsWindow);
				await popupController.Show();

				AssignPopupOwner(popupController.Popup, owner);

				return popupController;
			}
			catch (Exception ex)
			{
				// Uses the inner exception's message when there is one, since the popup setup may
				// wrap the real failure.
				Logger.Error("Gears Window thrown an exception on initialization: " + (ex.InnerException?.Message ?? ex.Message), ex);
				PopupNotificationService?.Show("Internal error occurred. Please see details in a log file.", "Labsuite", NotificationType.Information);
				return null;
			}
		}

		/// <summary>
		/// Reads whether the popup is in front before closing it, because that cannot be asked once
		/// it is gone. Close failures are logged and swallowed so the UI is always unblocked
		/// afterwards, and the main window is brought to the front only if the popup had focus.
		/// </summary>
		private async Task HandleTaskCompletedAsync(IPopupController<GearsWindow> popupController)
		{
			bool wasForeground = popupController.Popup.GetIsForeground();
			try
			{
				await popupController.Popup.RequestCloseAsync();
			}
			catch (Exception ex)
			{
				Logger.Error("Gears Window thrown an exception on completion.", ex);
			}

			var task = Dispatcher.InvokeAsync(() =>
				{
					UnblockUi();

					if (wasForeground)
					{
						Native.Windows.SetForegroundWindow(Handle);
					}
				}, DispatcherPriority.Send);
			await task;
		}

		/// <summary>
		/// Gets the popup's native handle on the popup's own dispatcher, which may be a different
		/// UI thread, then sets this window as its native owner on the main dispatcher. Afterwards
		/// the calling thread blocks for 300 ms. owner must have a value; the only caller checks it
		/// first.
		/// </summary>
		private void AssignPopupOwner(GearsWindow gearsWindow, WindowSpaceAndPlaceModel? owner)
		{
			IntPtr popupHandle = IntPtr.Zero;
			gearsWindow.Dispatcher.Invoke(() => { popupHandle = Native.Windows.GetHandler(gearsWindow); });
			Dispatcher.Invoke(() => { Native.Windows.SetOwnerWindowMultithread(popupHandle, owner.Value.IntPtr); });
			Task.Delay(300).Wait();
		}

		/// <summary>
		/// BlockUi and UnblockUi touch the same ribbon, four ribbon bars and window hit testing;
		/// any element added to one must be added to the other, or it stays disabled after an
		/// operation.
		/// </summary>
		private void BlockUi()
		{
			ribbon.IsEnabled = false;
			secondRibbonBar.IsEnabled = false;
			firstRibbonBar.IsEnabled = false;
			fifthRibbonBar.IsEnabled = false;
			thirdRibbonBar.IsEnabled = false;
			IsHitTestVisible = false;
		}

		private void UnblockUi()
		{
			ribbon.IsEnabled = true;
			secondRibbonBar.IsEnabled = true;
			firstRibbonBar.IsEnabled = true;
			fifthRibbonBar.IsEnabled = true;
			thirdRibbonBar.IsEnabled = true;
			IsHitTestVisible = true;
		}

		private GearsWindow HandleGearsWindowRequested(WindowSpaceAndPlaceModel dimensions)
		{
			var gw = new GearsWindow();
			//registers the window to be moved with the main window
			var handle = Container.Resolve<WindowsSpaceAndPlaceSyncHelper>().CreateHandle(this, dimensions, gw, MAAPopupWindowConstants.DefaultPopupWindowOffset);

			// On close the sync handle is disposed and this handler removes itself, so the popup
			// stops following the window and nothing keeps the closed popup referenced.
			void OnPopupClosed(IPopup popup)
			{
				handle.Dispose();
				popup.Closed -= OnPopupClosed;
			}

			gw.Closed += OnPopupClosed;

			return gw;
		}

		/// <summary>
		/// Finds the backstage content control by name, takes its parent Grid and moves
		/// uiBlockingBorder into it, so the blocking overlay also covers the backstage. If the grid
		/// is not found, the border stays in overlayGrid.
		/// </summary>
		private void AttachShutdownBehavior()
		{
			var backstageGrid = FrameworkElementExtensions.GetVisualChildren<ContentControl>(this)
				.FirstOrDefault(cc => string.Equals(cc.Name, "BackStageContent"))?.Parent as Grid;
			if (backstageGrid != null)
			{
				// Removing before adding is required: a WPF element can belong to only one panel,
				// and adding it while it is still a child of overlayGrid throws.
				overlayGrid.Children.Remove(uiBlockingBorder);
				backstageGrid.Children.Add(uiBlockingBorder);
				Logger.Debug(@"UIBlockingBorder moved to backstage grid.");
			}
		}

		/// <summary>
		/// Subscribes once per load; each event is routed to the handler on the same line, e.g.
		/// PlateLayoutChanged forces the logs panel open and ClosingRequested re-applies the stored
		/// properties toggle.
		/// </summary>
		private void ConfigureViewModel()
		{
			ViewModel.CalculationRequested += OnReportToolsRequired;
			ViewModel.ResultsSignaturesChanged += OnStandardToolsRequired;
			ViewModel.ModeChanged += OnApplicationStateChanged;
			ViewModel.PlateLayoutChanged += ViewModelOnCalculationLogsRequired;
			ViewModel.SaveRequested += ViewModelOnSelectedSectionChanged;
			ViewModel.ClosingRequested += ViewModelOnAnalysisControlShowPropertiesClick;
			ViewModel.DataHub.FlaggedDataUpdateRequired += DataHubOnFlaggedDataUpdateRequired;
			ViewModel.DataHub.FlaggedPointChanged += DataHubOnFlaggedPointChanged;
			ViewModel.DataHub.FlaggedPositionsChanged += DataHubOnFlaggedPositionsChanged;
			ViewModel.DataHub.CustomExportRestricted += DataHubOnCustomExportRestricted;
			ViewModel.DataHub.OpenHelpTopicOccured += HandleOpenHelpRequest;
			ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
		}

		private void ConfigureViews()
		{
			// Each handler is removed before being added so a repeated call leaves exactly one
			// subscription.
			notesToggleButton.Click -= ShowNotesRibbonButton_OnClick;
			notesToggleButton.Click += ShowNotesRibbonButton_OnClick;
			logsToggleButton.Click -= ShowLogsRibbonButton_OnClick;
			logsToggleButton.Click += ShowLogsRibbonButton_OnClick;
			propertiesToggleButton.Click -= ShowPropertiesRibbonButton_OnClick;
			propertiesToggleButton.Click += ShowPropertiesRibbonButton_OnClick;
			flagsToggleButton.Click -= ShowFlagsRibbonButton_OnClick;
			flagsToggleButton.Click += ShowFlagsRibbonButton_OnClick;
			notesPanel.SizeChanged -= NotesPanel_OnSizeChanged;
			notesPanel.SizeChanged += NotesPanel_OnSizeChanged;
			logsPanel.SizeChanged -= LogsPanel_OnSizeChanged;
			logsPanel.SizeChanged += LogsPanel_OnSizeChanged;
			propertyEditorPanel.SizeChanged -= PropertyEditorPanel_OnSizeChanged;
			propertyEditorPanel.SizeChanged += PropertyEditorPanel_OnSizeChanged;
			dockingManager.ElementHidden -= OnDockingAreaElementHidden;
			dockingManager.ElementHidden += OnDockingAreaElementHidden;

			backStagePanel.Loaded += MainBackStageOnLoaded;
		}

		/// <summary>
		/// Selects the first enabled backstage tab; if none is enabled the current selection is
		/// left unchanged.
		/// </summary>
		private void MainBackStageOnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			for (var i = 0; i < backStagePanel.Items.Count; i++)
			{
				var agendaTabItem = backStagePanel.Items[i] as BackstageTabItem;
				if (agendaTabItem != null && agendaTabItem.IsEnabled)
				{
					backStagePanel.SelectedIndex = i;
					break;
				}
			}
		}

		private void DataHubOnCustomExportRestricted(object sender, EventArgs e)
		{
			const string message = @"The protocol contains a custom export setting. Your software license does not support this feature. Upgrade your license to enable this feature.";
			const string caption = @"Export";
			const MessageBoxButton buttons = MessageBoxButton.OKCancel;

			// Only OK leads to the license update page; Cancel or closing the box does nothing
			// more.
			MessageBoxResult result = MessageBoxManager.Show(message, caption, buttons, MessageBoxImage.None, this);
			if (result == MessageBoxResult.OK)
			{
				LicenseValidator.DisplayUpdateLicensePage();
			}

		}

		private void OnLayoutRootSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Trace.WriteLine(string.Format("LayoutRootResize from {0} to {1}", e.PreviousSize, e.NewSize));

			// The docking manager stays collapsed while resizing; OperationEvent makes it visible
			// again when the delay engine elapses.
			dockingManager.Visibility = Visibility.Collapsed;

			_delayOperationEngine.Restart();
		}

		private void DataHubOnFlaggedPositionsChanged(object sender, FlaggedPositionsChangedEventArgs e)
		{
			// Any flag change makes the toggle visible; the panel then reopens only if the user
			// setting says so.
			flagsToggleButton.Visibility = Visibility.Visible;

			ChangeFlagsPanelState(LocalSettingsProvider.ShowFlagsPanel && flagsToggleButton.Visibility == Visibility.Visible);
		}

		private void DataHubOnFlaggedPointChanged()
		{
			flagsToggleButton.Visibility = Visibility.Visible;

			ChangeFlagsPanelState(LocalSettingsProvider.ShowFlagsPanel && flagsToggleButton.Visibility == Visibility.Visible);
		}

		private void DataHubOnFlaggedDataUpdateRequired()
		{
			// Unlike the two handlers above, this recomputes visibility from the current flags, so
			// it is the one that can hide the toggle again when no flags remain.
			var flags = DataHub.GetFlags();
			flagsToggleButton.Visibility = flags.Any() ? Visibility.Visible : Visibility.Collapsed;
			ChangeFlagsPanelState(LocalSettingsProvider.ShowFlagsPanel && flagsToggleButton.Visibility == Visibility.Visible);
		}

		/// <summary>
		/// Splits the available width between dashboard and editor columns as star weights.
		/// Example: window 1400, side column 200 gives wanted 1182; with both panels visible and
		/// stored widths 420 and 340, sum = 427 + 345 = 772, dashboard = max(1182 - 772, 340) =
		/// 410, editor min = 420 + 340 = 760.
		/// </summary>
		private void OperationEvent()
		{
			dockingManager.Visibility = Visibility.Visible;

			var wantedWidth = ActualWidth - WidthMinDistance - sideColumn.ActualWidth;

			// A window with no usable width, such as before the first layout, leaves the columns
			// alone and does not mark initial positions as established.
			if (wantedWidth < 1)
			{
				return;
			}

			int eventsMinWidth = ViewModel.PropertiesPanelVisible && ActualWidth < OptimalWindowMinWidth
				? Math.Max(0, EventEditorMinWidth - (int)(OptimalWindowMinWidth - ActualWidth))
				: EventEditorMinWidth;

			// Fixed amounts added to the stored widths before they are used as star weights; the
			// properties width gets 7 and the events width 5.
			const int optimalTotalWidhMagicModifierFromSyncfusionDockingManager = 7;
			const int optimalTotalWidhMagicModifierFromSyncfusionDockingManagerAndselfpadding = 5;

			var properitesPanelWidth = LocalSettingsProvider.PropertiesPanelWidth + optimalTotalWidhMagicModifierFromSyncfusionDockingManager;
			var scriptsPanelWidth = LocalSettingsProvider.EventsPanelWidth + optimalTotalWidhMagicModifierFromSyncfusionDockingManagerAndselfpadding;

			var sumOfOptimalWidht = (ViewModel.PropertiesPanelVisible ? properitesPanelWidth : 0) +
									(ViewModel.EventScriptEditorVisible ? scriptsPanelWidth : 0);

			//Make sure there is at least minimal needed space
			double width = Math.Max(wantedWidth - sumOfOptimalWidht, eventsMinWidth);
			// Outer columns are reset only when the dashboard weight moves by more than 2, so
			// repeated passes with nearly equal results leave user-dragged splitters alone.
			if (Math.Abs(dashboardColumn.Width.Value - width) > 2)
			{
				dashboardColumn.Width = new GridLength(width, GridUnitType.Star);
				editorColumn.Width = new GridLength(sumOfOptimalWidht, GridUnitType.Star);

				editorColumn.MinWidth =
					(ViewModel.PropertiesPanelVisible ? PropertiesEditorMinWidth : 0)
					+ (ViewModel.EventScriptEditorVisible ? eventsMinWidth : 0);
			}

			// Inner column minimums and widths are reapplied on every pass, regardless of the
			// tolerance check above; a hidden panel gets width and minimum 0.
			propertiesPanelColumn.MinWidth = ViewModel.PropertiesPanelVisible ? PropertiesEditorMinWidth : 0;
			eventsPanelColumn.MinWidth = ViewModel.EventScriptEditorVisible ? eventsMinWidth : 0;

			propertiesPanelColumn.Width = ViewModel.PropertiesPanelVisible
				? new GridLength(properitesPanelWidth, GridUnitType.Star)
				: new GridLength(0);
			eventsPanelColumn.Width = ViewModel.EventScriptEditorVisible
				? new GridLength(scriptsPanelWidth, GridUnitType.Star)
				: new GridLength(0);

			Trace.WriteLine(string.Format("DashboardWidth: {0}; PropertiesWidth: {1}", dashboardColumn.Width, editorColumn.Width));

			InitialDockingPositionsEstablished = true;
		}

		/// <summary>
		/// Runs on SaveRequested: with the properties panel available, shown and maximized, the
		/// properties toggle is unchecked before the panel state is synced.
		/// </summary>
		private void ViewModelOnSelectedSectionChanged(object sender, EventArgs eventArgs)
		{
			if (ViewModel.PropertiesPanelAvailable)
			{
				if (LocalSettingsProvider.ShowPropertiesPanel)
				{
					if (LocalSettingsProvider.PropertyPanelMaximized)
					{
						propertiesToggleButton.IsChecked = false;
					}
				}
			}

			SyncPropertiesPanelState();
		}

		private void OnApplicationStateChanged(object sender, ModeChangedEventArgs e)
		{
			PlateLayoutVersionChanged();
		}

		/// <summary>
		/// calledByUser forces the logs toggle visible even in protocol mode or without log
		/// support; the panel itself opens only if ShowLogsPanel is set. Example: protocol mode
		/// with false hides the toggle and closes the logs panel.
		/// </summary>
		private void PlateLayoutVersionChanged(bool calledByUser = false)
		{
			var showLogsPanel = (ViewModel.IsLogSupported && !ViewModel.IsInProtocolMode) || calledByUser;

			logsToggleButton.Visibility = showLogsPanel ? Visibility.Visible : Visibility.Collapsed;

			bool showLog = showLogsPanel && LocalSettingsProvider.ShowLogsPanel;
			logsToggleButton.IsChecked = showLog;

			UpdateNotesPanelVisibility(logsPanel, showLog);
		}

		private void OnStandardToolsRequired(object sender, EventArgs e)
		{
			ribbon.SelectedItem = standardTab;
		}

		private void OnReportToolsRequired(object sender, EventArgs e)
		{
			ribbon.SelectedItem = reportTab;
		}

		private void OnExitButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Runs when the user closes a docked panel by its own close button. The matching toggle
		/// and stored setting are flipped, and the Click handler is detached meanwhile so the
		/// toggle change does not run the ribbon click path as well.
		/// </summary>
		private void OnDockingAreaElementHidden(object sender)
		{
			if (sender == notesPanel)
			{
				notesToggleButton.Click -= ShowNotesRibbonButton_OnClick;
				LocalSettingsProvider.ShowNotesPanel = notesToggleButton.IsChecked = !notesToggleButton.IsChecked;
				UpdateNotesPanelVisibility(notesPanel, LocalSettingsProvider.ShowNotesPanel);
				notesToggleButton.Click += ShowNotesRibbonButton_OnClick;
			}

			if (sender == logsPanel)
			{
				logsToggleButton.Click -= ShowLogsRibbonButton_OnClick;
				LocalSettingsProvider.ShowLogsPanel = logsToggleButton.IsChecked = !logsToggleButton.IsChecked;
				UpdateNotesPanelVisibility(logsPanel, LocalSettingsProvider.ShowLogsPanel);
				logsToggleButton.Click += ShowLogsRibbonButton_OnClick;
			}
		}

		private void ShowPropertiesRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			SyncPropertiesPanelState();
		}

		private void ShowFlagsRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Stores the new state first so ChangeFlagsPanelState and later layout passes read the
			// same value.
			LocalSettingsProvider.ShowFlagsPanel = flagsToggleButton.IsChecked;

			ChangeFlagsPanelState(flagsToggleButton.IsChecked);

			// When the properties panel is shown maximized, it and the flags panel are kept
			// mutually exclusive: opening flags unchecks properties and closing flags checks it
			// again.
			if (propertiesToggleButton.Visibility == Visibility.Visible)
			{
				if (LocalSettingsProvider.ShowPropertiesPanel)
				{
					if (LocalSettingsProvider.PropertyPanelMaximized)
					{
						propertiesToggleButton.IsChecked = !flagsToggleButton.IsChecked;
						SyncPropertiesPanelState();
					}
				}
			}
		}

		private void ShowNotesRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			// ElementHidden is detached so that closing the panel here is not taken for a user
			// close by OnDockingAreaElementHidden, which would flip the toggle back.
			dockingManager.ElementHidden -= OnDockingAreaElementHidden;
			LocalSettingsProvider.ShowNotesPanel = notesToggleButton.IsChecked;
			UpdateNotesPanelVisibility(notesPanel, LocalSettingsProvider.ShowNotesPanel);
			dockingManager.ElementHidden += OnDockingAreaElementHidden;
		}

		private void ShowLogsRibbonButton_OnClick(object sender, RoutedEventArgs e)
		{
			dockingManager.ElementHidden -= OnDockingAreaElementHidden;
			LocalSettingsProvider.ShowLogsPanel = logsToggleButton.IsChecked;
			UpdateNotesPanelVisibility(logsPanel, LocalSettingsProvider.ShowLogsPanel);
			dockingManager.ElementHidden += OnDockingAreaElementHidden;
		}

		/// <summary>
		/// Forces the logs toggle visible and checked and saves ShowLogsPanel as true, so the logs
		/// panel opens and stays open next time.
		/// </summary>
		private void ViewModelOnCalculationLogsRequired(object sender, EventArgs e)
		{
			PlateLayoutVersionChanged(true);

			logsToggleButton.IsChecked = true;

			dockingManager.ElementHidden -= OnDockingAreaElementHidden;
			LocalSettingsProvider.ShowLogsPanel = logsToggleButton.IsChecked;
			UpdateNotesPanelVisibility(logsPanel, LocalSettingsProvider.ShowLogsPanel);
			dockingManager.ElementHidden += OnDockingAreaElementHidden;
		}

		/// <summary>
		/// Serves both notes and logs panels; the parameter hides the field of the same name.
		/// needsActualizing compares the hidden state with the wanted state: hidden and wanted
		/// shown gives true == true and restores; docked and wanted hidden gives false == false and
		/// closes; hidden and wanted hidden gives true == false and nothing happens.
		/// </summary>
		private void UpdateNotesPanelVisibility(Panel notesPanel, bool showNotesPanel)
		{
			if (dockingManager == null)
				return;

			bool needsActualizing = DockingManager.GetState(notesPanel) == DockState.Hidden == showNotesPanel;

			if (!needsActualizing)
				return;

			if (showNotesPanel)
			{
				dockingManager.ExecuteRestore(notesPanel, DockState.Dock);
			}
			else
			{
				dockingManager.ExecuteClose(notesPanel);
			}
		}

		/// <summary>
		/// Saves the properties panel width only after initial layout, outside suppression, on a
		/// real width change that is not the first measurement and not zero, and not while the
		/// panel is maximized unless the matrix editor is collapsed, so a maximized width is never
		/// stored as the normal width.
		/// </summary>
		private void PropertyEditorPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{

			if (InitialDockingPositionsEstablished)
			{
				if (!PropertyPanelSizeInitializationInProgress)
				{
					if (e.WidthChanged)
					{
						if (e.PreviousSize != default(Size) && e.NewSize.Width != 0)
						{
							if (!LocalSettingsProvider.PropertyPanelMaximized || matrixTransformEditor.IsCollapsed)
							{
								LocalSettingsProvider.PropertiesPanelWidth = propertyEditorPanel.ActualWidth;
							}
						}
					}
				}
			}
			PropertyPanelSizeInitializationInProgress = false;
		}

		/// <summary>
		/// Same pattern for the flags panel, except that zero widths are saved too; the saved value
		/// is the column's actual width, not the panel's.
		/// </summary>
		private void FlagsPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (FlagsPanelSizeInitialized)
			{
				if (!FlagsPanelSizeInitializationInProgress)
				{
					if (e.WidthChanged)
					{
						if (e.PreviousSize != default(Size))
						{
							double width = flagsPanelColumn.ActualWidth;
							LocalSettingsProvider.FlagsPanelWidth = width;
						}
					}
				}
			}
			FlagsPanelSizeInitializationInProgress = false;
		}

		private void NotesPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.HeightChanged)
			{
				// The stored height is the new height plus 3; on load it is passed back as the
				// docked height.
				LocalSettingsProvider.NotesPanelHeight = e.NewSize.Height + 3;
			}
		}

		private void LogsPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.HeightChanged)
			{
				LocalSettingsProvider.LogsPanelHeight = e.NewSize.Height + 3;
			}
		}

		/// <summary>
		/// Fires on key release, only while saving is possible, and only for Ctrl+S with no other
		/// modifier held.
		/// </summary>
		private void OnMainWindowKeyUp(object sender, KeyEventArgs e)
		{
			if (ViewModel.CanPerformSave)
			{
				if (e.Key == Key.S)
				{
					if (Keyboard.Modifiers == ModifierKeys.Control)
					{
						ViewModel.SaveCommand.Execute(null);
					}
				}
			}
		}

		private async void OnCalculateRibbonButtonClick(object sender, RoutedEventArgs e)
		{
			Logger.Debug(@"Calculate RibbonButton clicked.");

			// The protocol is checked only when the security manager allows Calculate; as an async
			// void handler, it gives control back to the dispatcher at the await.
			if (Security.CanPerformOperation(Operations.Calculate, true, false))
			{
				await ViewModel.CheckProtocolAsync();
			}

		}

		private void OnOnlineContentRibbonButtonClick(object sender, RoutedEventArgs e)
		{
			// The link is opened through the shell's default handler, and the event is marked
			// handled.
			Process.Start(new ProcessStartInfo(ViewModel.FullLogoLink));
			e.Handled = true;
		}

		private void OnResultsNamingRibbonButtonClick(object sender, RoutedEventArgs e)
		{
			DataHub.OpenResultsNamingEditor();
		}
		/// <summary>
		/// First pass cancels the close and runs the prompt and shutdown steps.
		/// ExecuteShutdownOperationsAsync sets _closeImmediately before Application.Shutdown, so
		/// the second Closing that shutdown raises passes straight through.
		/// </summary>
		private async void MainWindow_OnClosing(object sender, CancelEventArgs e)
		{
			Log.Debug($@"MainWindow.{nameof(MainWindow_OnClosing)}(); {nameof(_closeImmediately)} = {_closeImmediately}");

			if (_closeImmediately)
				return;

			e.Cancel = true;
			await CloseMainWindowAsync();


		}

		private void MainWindow_OnClosed(object sender, EventArgs e)
		{
			ViewModel.Dispose();
		}

		private async Task CloseMainWindowAsync()
		{

			// The prompt's answer is a set of flags deciding which shutdown steps run; without
			// Option1 the window stays open because the close was already cancelled.
			ExportOptions dataToPersist = ShutdownPersistence.ConfirmClose();
			await ExecuteShutdownOperationsAsync(dataToPersist);
		}

		private async Task ExecuteShutdownOperationsAsync(ExportOptions stage)
		{
			Log.Info($@"MainWindow.ExecuteShutdownCommands({stage})");

			// Tests a bit with bitwise AND: with stage Option1 | Option2, both checks pass; with
			// Option2 alone, the method returns before any step.
			bool IsFlagSet(ExportOptions flag) => ((int)stage & (int)flag) > 0;

			if (!IsFlagSet(ExportOptions.Option1))
				return;

			// Analysis is prepared before the optional initialize step, and both finish before the
			// flag is set and shutdown starts.
			await ViewModel.PrepareAnalysisAsync();
			if (IsFlagSet(ExportOptions.Option2))
			{
				await ViewModel.InitializeAsync();
			}

			_closeImmediately = true;
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Skips the unsaved-changes prompt and passes only Option1, so InitializeAsync never runs
		/// on this path.
		/// </summary>
		public Task RequestShutdownAsync()
		{
			return ExecuteShutdownOperationsAsync(ExportOptions.Option1);
		}

		#region Transform matrix editor

		private void TransformMatrixEditorControl_OnConfigValidationFailed(object sender, EditorControlErrorEventArgs e)
		{
			// The returned handle is not kept, so the notification is never closed from here.
			IDisposable popup = PopupNotificationService.Show(e.ErrorMessage, @"Matrix Transform configuration", NotificationType.Error);
		}

		private void TransformMatrixEditorControl_OnTransformsChanged(object sender, EditorControlTransformsEventArgs e)
		{
			// Only indexes above 0 are forwarded, so index 0 is ignored; when both indexes are
			// set, only the removal is raised.
			if (e.RemovedTransformIndex > 0)
			{
				ViewModel.DataHub.RaiseMTATransformRemoved(e.RemovedTransformIndex);
			}
			else if (e.UpdatedInputTransformIndex > 0)
			{
				ViewModel.DataHub.RaiseMTATransformInputChanged(e.UpdatedInputTransformIndex, e.NewInputId);
			}
		}

		#endregion

		private void OnBackstageToggled(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Showing the backstage refreshes the suppressed-notifications state; hiding it, or
			// any non-bool value, flushes a pending calculation.
			if (e.NewValue is bool isVisible && isVisible)
			{
				ViewModel.SuppressedNotificationsPage.RaiseHasSuppressedNotificationsChanged();

				return;
			}

			ViewModel.FlushPendingCalculate();
		}

		/// <summary>
		/// Sets the flags panel column width with suppression on so the change is not saved. On the
		/// first opening it marks the panel initialized and leaves suppression raised, so the size
		/// event caused by this width change is skipped too.
		/// </summary>
		private void SetScriptsPanelWidth(double value, bool openSidePanel = true)
		{
			FlagsPanelSizeInitializationInProgress = true;
			flagsPanelColumn.Width = new GridLength(value, GridUnitType.Pixel);
			FlagsPanelSizeInitializationInProgress = false;

			if (openSidePanel)
			{
				if (!FlagsPanelSizeInitialized)
				{
					FlagsPanelSizeInitialized = true;
					FlagsPanelSizeInitializationInProgress = true;
				}
			}
		}

		private void ViewModelOnAnalysisControlShowPropertiesClick(object sender, EventArgs eventArgs)
		{
			// Runs on ClosingRequested; with no results section there is nothing to sync.
			if (ViewModel.ResultsSection == null)
				return;

			propertiesToggleButton.IsChecked = LocalSettingsProvider.ShowPropertiesPanel;
			UpdateViewContent();
		}

		private void UpdateViewContent()
		{
			// SelectedSection is dereferenced here and in UpdatePreviewPlacement, so a section
			// must be selected whenever this runs.
			bool showPropertiedPaneColumn = ViewModel.PropertiesPanelVisible &&
											ViewModel.SelectedSection.ContainsPlatePreview;

			// With the properties column in use, the plate border takes one row and the preview
			// moves to the left border; otherwise it spans two rows and the preview goes into the
			// content host.
			Grid.SetRowSpan(plateBorder, showPropertiedPaneColumn ? 1 : 2);

			UpdatePreviewPlacement(!showPropertiedPaneColumn);
			UpdatePropertiesPanelState();
			OperationEvent();
		}

		/// <summary>
		/// Opening sets the flags panel column's minimum and width to FlagViewWidth; closing sets
		/// both to 0 and collapses the panel.
		/// </summary>
		private void ChangeFlagsPanelState(bool isVisible)
		{
			flagsPanelColumn.MinWidth = isVisible ? FlagViewWidth : 0d;
			double width = isVisible ? FlagViewWidth : 0d;
			SetScriptsPanelWidth(width, isVisible);
			flagsPanel.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
		}

		private void UpdatePreviewPlacement(bool showPreviewInContentHost)
		{
			// The previewer is assigned once, only when the selected section is a
			// TransformEditorBase; otherwise the content stays null and is tried again on the next
			// call.
			if (previewContentControl.Content == null)
			{
				previewContentControl.Content = (ViewModel.SelectedSection as TransformEditorBase)?.Previewer;
			}

			if (showPreviewInContentHost)
			{
				// The old parent border is cleared before the new one is set, because a visual can
				// have only one parent.
				previewBorderLeft.Child = null;
				contentHostBorder.Child = previewContentControl;
			}
			else
			{
				contentHostBorder.Child = null;
				previewBorderLeft.Child = previewContentControl;
			}

			// Example: the flags column at 2 stars is collapsed by saving 2 and setting 0; once
			// the preview is back in the content host, a width under 0.5 is restored to 2.
			if (ViewModel.SelectedSection.ContainsPlatePreview && showPreviewInContentHost)
			{
				flagsColumn.MinWidth = FlagViewWidth;
				if (Math.Abs(flagsColumn.Width.Value) < 0.5)
				{
					flagsColumn.Width = new GridLength(_lastFlagsColumnWidth, GridUnitType.Star);
				}
			}
			else
			{
				flagsColumn.MinWidth = 0d;
				if (flagsColumn.Width.Value > 0.5)
				{
					_lastFlagsColumnWidth = flagsColumn.Width.Value;
					flagsColumn.Width = new GridLength(0d, GridUnitType.Star);
				}
			}
		}

		private void EditorControlOnIsCollapsedChanged(object sender, EventArgs e)
		{
			// With the properties panel hidden and the matrix editor in use, collapsing or
			// expanding that editor changes nothing here.
			if (!LocalSettingsProvider.ShowPropertiesPanel)
			{
				if (ViewModel.MatrixTransformEditorAvaliable)
				{
					return;
				}
			}

			// If the panel is maximized and the editor is expanded while TransformChartIndex is
			// below 1, the properties toggle is unchecked before syncing.
			if (LocalSettingsProvider.PropertyPanelMaximized)
			{
				if (!matrixTransformEditor.IsCollapsed)
				{
					if (matrixTransformEditor.TransformChartIndex < 1)
					{
						propertiesToggleButton.IsChecked = false;
					}
				}
			}

			SyncPropertiesPanelState();
		}

		private void PropertyEditorPanelOnClose(object sender, RoutedEventArgs e)
		{
			propertiesToggleButton.IsChecked = false;
			SyncPropertiesPanelState();
		}

		private void EditorControlOnSuppressNotificationsChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
		{
			ViewModel.SuppressMTAPropertiesEditorUpdate = e.NewValue;
		}

		private void HandleOpenHelpRequest(string topicId)
		{
			ContextHelp.ShowTopic(topicId, this);
		}

		private void TransformMatrixEditorControl_OnOpenHelpTopicRequested(object sender, OpenHelpTopicRequestedEventArgs e)
		{
			ContextHelp.ShowTopic(e.TopicId, this);
		}

		private void OnHelpButtonClick(object sender, RoutedEventArgs e)
		{
			ContextHelp.ShowTopic(string.Empty, this);
		}

		/// <summary>
		/// Closing from the panel's own button mirrors the ribbon: toggle unchecked, setting
		/// cleared, column collapsed.
		/// </summary>
		private void FlagsPanelOnClose(object sender, RoutedEventArgs e)
		{
			flagsToggleButton.IsChecked = false;
			LocalSettingsProvider.ShowFlagsPanel = false;
			ChangeFlagsPanelState(false);
		}

		private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			FitToScreen();
		}

		/// <summary>
		/// Clamps the minimums first so they cannot keep the size above the screen. Example:
		/// MinWidth 1400 and Width 1500 on a 1366-wide maximized area become 1366 and 1366.
		/// </summary>
		private void FitToScreen()
		{
			double maxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
			double maxWidth = SystemParameters.MaximizedPrimaryScreenWidth;

			if (MinWidth > maxWidth)
			{
				MinWidth = maxWidth;
			}

			if (MinHeight > maxHeight)
			{
				MinHeight = maxHeight;
			}

			if (Height > maxHeight)
			{
				Height = maxHeight;
			}

			if (Width > maxWidth)
			{
				Width = maxWidth;
			}
		}

		/// <summary>
		/// Stores the maximize state and applies it; when maximizing, column recalculation is
		/// skipped because the dashboard is hidden, and restoring recomputes the columns.
		/// </summary>
		private void PropertyPanelOnChangeState(object sender, RoutedEventArgs e)
		{
			LocalSettingsProvider.PropertyPanelMaximized = propertiesMaximizeButton.IsChecked == true;
			UpdatePropertiesPanelState();

			if (propertiesMaximizeButton.IsChecked == true)
				return;

			OperationEvent();
		}

		private void UpdatePropertiesPanelState()
		{
			// Properties count as maximized only if the setting is on, the panel is visible and
			// the matrix editor is expanded; a collapsed editor always shows the normal layout and
			// hides the maximize button.
			bool propertiesMaximized = LocalSettingsProvider.PropertyPanelMaximized && ViewModel.PropertiesPanelVisible && !matrixTransformEditor.IsCollapsed;
			bool eventsMaximized = ViewModel.EventScriptEditorVisible && LocalSettingsProvider.EventPanelMaximized;

			Grid.SetColumnSpan(propertiesBorder, propertiesMaximized ? 2 : 1);
			Panel.SetZIndex(propertiesBorder, propertiesMaximized ? int.MaxValue : 0);

			UpdateColumnPosition(propertiesMaximized || eventsMaximized);

			dashboardGrid.Visibility = propertiesMaximized ? Visibility.Hidden : Visibility.Visible;
			propertiesMaximizeButton.Visibility = matrixTransformEditor.IsCollapsed ? Visibility.Collapsed : Visibility.Visible;

			// The flags toggle is unchecked while properties are maximized and otherwise follows
			// the stored setting, provided the toggle is visible.
			flagsToggleButton.IsChecked = !propertiesMaximized && flagsToggleButton.Visibility == Visibility.Visible && LocalSettingsProvider.ShowFlagsPanel;
		}

		/// <summary>
		/// Maximized places the properties grid in column 0 spanning 3 columns and on top;
		/// otherwise it sits in column 2 alone with z-index 0.
		/// </summary>
		private void UpdateColumnPosition(bool shouldMaximize)
		{
			Grid.SetColumn(propertiesGrid, shouldMaximize ? 0 : 2);
			Grid.SetColumnSpan(propertiesGrid, shouldMaximize ? 3 : 1);
			Panel.SetZIndex(propertiesGrid, shouldMaximize ? int.MaxValue : 0);
		}

		/// <summary>
		/// Refreshes layout first, then pushes the stored ShowPropertiesPanel value to the results
		/// section when there is one.
		/// </summary>
		public void SyncPropertiesPanelState()
		{
			UpdateViewContent();

			if (ViewModel.ResultsSection == null)
				return;

			ViewModel.ResultsSection.AnalysisControlShowProperties = LocalSettingsProvider.ShowPropertiesPanel;
		}

		private void MainWindow_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The ribbon and its backstage follow the window's DataContext whenever it changes.
			ribbon.DataContext = e.NewValue;
			ribbon.BackStage.DataContext = e.NewValue;
		}

		private void EventScriptsRibbonButton_OnChecked(object sender, RoutedEventArgs e)
		{
			// Unlike closing, showing the editor recomputes the column widths here.
			ViewModel.EventScriptEditorVisible = true;
			OperationEvent();
		}

		private void EventEditorCloseButton_OnClick(object sender, RoutedEventArgs e)
		{
			// Only the view-model flag changes; ViewModelOnPropertyChanged acts solely when it
			// becomes true, so closing triggers no layout here.
			ViewModel.EventScriptEditorVisible = false;
		}

		private void EventEditorChangeStateButton_OnClick(object sender, RoutedEventArgs e)
		{
			// The stored flag is flipped first and the new value applied, so settings and layout
			// stay in step.
			bool shouldMaximize = LocalSettingsProvider.EventPanelMaximized = !LocalSettingsProvider.EventPanelMaximized;
			ChangeEventEditorState(shouldMaximize);
		}

		private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.Equals(e.PropertyName, nameof(ViewModel.EventScriptEditorVisible)))
			{
				if (ViewModel.EventScriptEditorVisible)
				{
					ChangeEventEditorState(LocalSettingsProvider.EventPanelMaximized);
					eventsMaximizeButton.IsChecked = LocalSettingsProvider.EventPanelMaximized;
				}
			}
		}

		/// <summary>
		/// Maximized moves the events border to column 0 spanning 2 columns on top and hides the
		/// property editor, which keeps its space. The properties grid position also considers a
		/// maximized properties panel, so restoring events does not undo it.
		/// </summary>
		private void ChangeEventEditorState(bool shouldMaximize)
		{
			Grid.SetColumn(eventsBorder, shouldMaximize ? 0 : 1);
			Grid.SetColumnSpan(eventsBorder, shouldMaximize ? 2 : 1);
			Panel.SetZIndex(eventsBorder, shouldMaximize ? int.MaxValue : 0);

			propertyEditorPanel.Visibility = shouldMaximize ? Visibility.Hidden : Visibility.Visible;

			bool shouldViewPropertiesMaximized = LocalSettingsProvider.PropertyPanelMaximized && ViewModel.PropertiesPanelVisible && !matrixTransformEditor.IsCollapsed;

			UpdateColumnPosition(shouldViewPropertiesMaximized || shouldMaximize);
		}

		private void EventScriptsEditor_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The events width is saved only after initial layout and never below
			// EventEditorMinWidth, e.g. 300 is stored as 340.
			if (InitialDockingPositionsEstablished)
				LocalSettingsProvider.EventsPanelWidth = Math.Max(eventsBorder.ActualWidth, EventEditorMinWidth);
		}

		private void OnRequestNavigateAutoCommandsGuide(object sender, RequestNavigateEventArgs e)
		{
			// The hyperlink's absolute URI is opened by the shell, and the event is marked
			// handled.
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			e.Handled = true;
		}
	}
}
