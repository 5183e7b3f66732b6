/*
 * Hosts a WPF editor for a matrix-transform configuration and connects the values set on it from
 * outside to a TransformsDataHub, which is resolved from a child dependency container when the
 * control loads. Property changes that arrive before the hub exists are queued and replayed once
 * InitializeEditorControl has resolved it. Load applies XML to the hub, creates or re-initialises
 * the MainWindowViewModel and binds it. When the XML is invalid, it either shows an error panel
 * (without the Pro license) or opens the XML tab and waits for the hub's ConfigFixed event. Hub
 * events are turned into this control's own events or written back into
 * MatrixTransformAnalysisXml, with _suppressXmlUpdated keeping those write-backs from being loaded
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Desktop.Controls;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.MatrixTransform.EditorControl.ViewModels;
using NormeRex.PlugIns.Licensing;
using NormeRex.PlugIns.PropertyGrid;
using Syncfusion.Windows.Tools.Controls;

namespace NormeRex.MatrixTransform.EditorControl
{
    /// <summary>
    /// Interaction logic for EditorControl.xaml
    /// </summary>
    public partial class EditorControl
    {
        /// <summary>
        /// Holds property changes that arrive before the hub exists, because dependency properties
        /// can be set from XAML or bindings before Loaded runs. They are replayed in order by
        /// InitializeEditorControl. The queue is cleared after it has been replayed.
        /// </summary>
        private readonly Queue<Action> _whenHubReady = new Queue<Action>();
        /// <summary>
        /// Set to true around every write-back to MatrixTransformAnalysisXml and around
        /// Hub.CorrectLoadedConfigXml, so the property-changed callback does not send the control's
        /// own output back into Load.
        /// </summary>
        private bool _suppressXmlUpdated;
        /// <summary>
        /// Becomes true only when Load finishes with valid XML. Until then each Load repeats the
        /// view model setup and DataContext binding, so a load after the XML has been fixed
        /// completes the setup that was skipped.
        /// </summary>
        private bool _isViewModelFullyInitialized;

        public event EventHandler<EditorControlErrorEventArgs> ErrorOccurred;
        public event EventHandler<EditorControlTransformsEventArgs> TransformsChanged;
        public event EventHandler IsCollapsedChanged;
        public event EventHandler<OpenHelpTopicRequestedEventArgs> OpenHelpTopicRequested;

        public EditorControl()
        {
            // Captures the UI dispatcher for MvvmLight's DispatcherHelper before any child
            // controls are created.
            DispatcherHelper.Initialize();
            InitializeComponent();
            // Container and hub setup waits for Loaded; property changes made before then are
            // queued by ApplyWhenHubReady.
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Set by InitContainer from the license features. When false, Load handles invalid XML by
        /// hiding the tabs behind the error panel instead of opening the XML tab.
        /// </summary>
        private bool IsProLicenseAvailable { get; set; }

        #region TabOrientation

        public static readonly DependencyProperty TabOrientationProperty = DependencyProperty.Register("TabOrientation", typeof(TabOrientation), typeof(EditorControl),
            new UIPropertyMetadata(TabOrientation.Vertical, OnTabOrientationChanged));

        /// <summary>
        /// Vertical places the tab strip on the left; any other orientation places it on top.
        /// </summary>
        private static void OnTabOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (EditorControl)d;
            var isVertical = (TabOrientation)e.NewValue == TabOrientation.Vertical;
            viewer.TabControl.TabStripPlacement = isVertical ? System.Windows.Controls.Dock.Left : System.Windows.Controls.Dock.Top;
        }

        public TabOrientation TabOrientation
        {
            get { return (TabOrientation)GetValue(TabOrientationProperty); }
            set { SetValue(TabOrientationProperty, value); }
        }
        #endregion
        #region MatrixTransformAnalysisXml
        /// <summary>
        /// The default is empty, and the callback ignores null or empty values, so clearing the
        /// property leaves the loaded configuration in place.
        /// </summary>
        public static readonly DependencyProperty MatrixTransformAnalysisXmlProperty = DependencyProperty.Register("MatrixTransformAnalysisXml", typeof(string), typeof(EditorControl), new PropertyMetadata("", OnMatrixTransformAnalysisXmlPropertyChanged));

        private static void OnMatrixTransformAnalysisXmlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (EditorControl)d;
            // Skips reloading when the new value came from this control's own write-back.
            if (viewer._suppressXmlUpdated)
            {
                return;
            }

            var configXml = e.NewValue as string;
            if (string.IsNullOrEmpty(configXml))
                return;

            viewer.ApplyWhenHubReady(() => viewer.Load(configXml));
        }

        public string MatrixTransformAnalysisXml
        {
            get { return (string)GetValue(MatrixTransformAnalysisXmlProperty); }
            set { SetValue(MatrixTransformAnalysisXmlProperty, value); }
        }
        #endregion
        #region External Context
        public static readonly DependencyProperty ExternalContextProperty = DependencyProperty.Register("ExternalContext", typeof(IExternalContext), typeof(EditorControl), new PropertyMetadata(null, OnExternalContextPropertyChanged));

        private static void OnExternalContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (EditorControl) d;
            // The as-cast passes null to the hub when the new value is not an IExternalContext.
            viewer.ApplyWhenHubReady(() => viewer.Hub.ApplyExternalContext(e.NewValue as IExternalContext));
        }

        public IExternalContext ExternalContext
        {
            get { return (IExternalContext) GetValue(ExternalContextProperty); }
            set { SetValue(ExternalContextProperty, value); }
        }


        #endregion

        #region MatrixNames

        public static readonly DependencyProperty MatrixNamesProperty = DependencyProperty.Register("MatrixNames", typeof(IEnumerable<string>), typeof(EditorControl), new PropertyMetadata(null, OnMatrixNamesPropertyChanged));

        private static void OnMatrixNamesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (EditorControl)d;
            // Reads MatrixNames when the action runs, not e.NewValue, so an action that was queued
            // earlier still applies the latest value.
            viewer.ApplyWhenHubReady(() => viewer.Hub.ApplyMatrixNames(viewer.MatrixNames));
        }

        public IEnumerable<string> MatrixNames
        {
            get { return (IEnumerable<string>)GetValue(MatrixNamesProperty); }
            set { SetValue(MatrixNamesProperty, value); }
        }

        #endregion MatrixNames

        #region TransformChartIndex
        public static readonly DependencyProperty TransformChartIndexProperty = DependencyProperty.Register("TransformChartIndex", typeof(int), typeof(EditorControl), new PropertyMetadata(-1, OnTransformChartIndexChanged));

        /// <summary>
        /// Runs only after Load has created the view model; earlier changes are not queued and are
        /// lost. The external index is shifted down by one: 3 selects chart 2, while 1 selects
        /// chart 0, and 0 or any negative value selects -1 (none).
        /// </summary>
        private static void OnTransformChartIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorControl control = (EditorControl)d;
            if (control.ViewModel == null)
                return;

            int newIndex = (int)e.NewValue;
            int oldIndex = (int)e.OldValue;

            if (oldIndex == newIndex || control.ViewModel.TransformSectionViewModel == null)
                return;

            int transformIndex = newIndex > 0 ? newIndex - 1 : -1;//shift the index - 1 if an int above 0 or -1

            control.ViewModel.TransformSectionViewModel.SelectedTransformChartIndex = transformIndex;

            if (transformIndex > -1 && !control.TransformsTab.IsSelected)
            {
                // SetCurrentValue changes the selected tab without replacing any binding on
                // SelectedIndex.
                control.TabControl.SetCurrentValue(TabControlExt.SelectedIndexProperty, 0);//select first tab item
            }
        }

        public int TransformChartIndex
        {
            get { return (int)GetValue(TransformChartIndexProperty); }
            set { SetValue(TransformChartIndexProperty, value); }
        }

        #endregion TransformChartIndex

        #region SupportedMeasurements
        public static readonly DependencyProperty SupportedMesasurementsProperty = DependencyProperty.Register("SupportedMeasurements", typeof(SupportedMeasurements), typeof(EditorControl), new PropertyMetadata(null, OnSupportedMeasurementsChanged));

        private static void OnSupportedMeasurementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewer = (EditorControl)d;
            // Like MatrixNames, the action reads the property's value when it runs, not the value
            // at the time of the change.
            viewer.ApplyWhenHubReady(() => viewer.Hub.ApplySupportedMeasurements(viewer.SupportedMeasurements));
        }

        public SupportedMeasurements SupportedMeasurements
        {
            get { return (SupportedMeasurements)GetValue(SupportedMesasurementsProperty); }
            set { SetValue(SupportedMesasurementsProperty, value); }
        }
        #endregion

        #region AssayMode

        public static readonly DependencyProperty AssayModeProperty = DependencyProperty.Register(
            "AssayMode", typeof(assayLayoutsType), typeof(EditorControl),
            new PropertyMetadata(default(assayLayoutsType), OnAssayModeChanged));

        private static void OnAssayModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var c = obj as EditorControl;
            c.ApplyWhenHubReady(() => c.Hub.AssayMode = (assayLayoutsType)args.NewValue);
        }

        public assayLayoutsType AssayMode
        {
            get { return (assayLayoutsType)GetValue(AssayModeProperty); }
            set { SetValue(AssayModeProperty, value); }
        }
        #endregion

        #region IsReadOnly
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof (bool),
            typeof (EditorControl), new PropertyMetadata(false, OnIsReadOnlyPropertyChanged));

        /// <summary>
        /// Not queued: if the view model does not exist yet the change is dropped here, but Load
        /// later applies the current IsReadOnly when it binds the view model.
        /// </summary>
        private static void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (EditorControl)d;
            var vm = viewer.ViewModel;
            if (vm == null)
                return;
            vm.SetIsReadOnly((bool)e.NewValue);

        }
        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        #endregion IsReadOnly
        
        #region CanCalculateInCurrentState   

        /// <summary>
        /// Has no change callback; the control sets it itself from Hub.IsXmlValid after loading and
        /// after the XML has been fixed.
        /// </summary>
        public static readonly DependencyProperty CanCalculateInCurrentStateProperty = DependencyProperty.Register("CanCalculateInCurrentState", typeof(bool), typeof(EditorControl), new PropertyMetadata(true));

        public bool CanCalculateInCurrentState
        {
            get { return (bool)GetValue(CanCalculateInCurrentStateProperty); }
            set { SetValue(CanCalculateInCurrentStateProperty, value); }
        }

        #endregion CanCalculateInCurrentState

        #region SuppressNotifications

        public static readonly RoutedEvent SuppressNotificationsChangedEvent =
            EventManager.RegisterRoutedEvent("SuppressNotificationsChanged", RoutingStrategy.Direct,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(EditorControl));

        public event RoutedPropertyChangedEventHandler<bool> SuppressNotificationsChanged
        {
            add { AddHandler(SuppressNotificationsChangedEvent, value); }
            remove { RemoveHandler(SuppressNotificationsChangedEvent, value); }
        }

        private void RaiseSuppressNotificationsChanged(bool newValue)
        {
            // The old value is taken as the opposite of the new one and is not tracked separately.
            RaiseEvent(new RoutedPropertyChangedEventArgs<bool>(!newValue, newValue, SuppressNotificationsChangedEvent));
        }

        #endregion SuppressNotifications
        /// <summary>
        /// single or double transform isCollapsed
        /// </summary>
        public bool IsCollapsed { get; private set; }

        #region Private Members

        /// <summary>
        /// Runs the action at once when the hub exists; otherwise it is kept for
        /// InitializeEditorControl to replay.
        /// </summary>
        private void ApplyWhenHubReady(Action action)
        {
            if (Hub != null)
            {
                action();
            }
            else
            {
                _whenHubReady.Enqueue(action);
            }
        }

        private TransformsDataHub Hub { get; set; }

        private MainWindowViewModel ViewModel { get; set; }

        #region DI

        private PlugIns.IDependencyContainer Container { get; set; }

        /// <summary>
        /// Returns null when no container is found, and OnLoaded then stops, so the hub, view model
        /// and queued actions stay unused. Otherwise it reads the Pro feature flag and registers
        /// MainWindowViewModel as a singleton on a new child container that this control resolves
        /// from.
        /// </summary>
        private PlugIns.IDependencyContainer InitContainer()
        {
            var container = this.GetContainer();
            if (container == null)
            {
                return null;
            }
            var licenseFeatures = container.Resolve<ILicenseFeatures>();
            IsProLicenseAvailable = licenseFeatures.HasFeature(Features.Pro);

            var newContainer = container.CreateChildContainer();
            newContainer.RegisterSingleton<MainWindowViewModel>();

            return newContainer;
        }

        private void InitializeEditorControl()
        {
            // Container must already be set, because replayed actions can call Load, which
            // resolves the view model from it.
            Hub = Container.Resolve<TransformsDataHub>();

            // Queued actions run before the hub handlers below are attached, so hub events raised
            // during these replayed loads are not forwarded.
            foreach (var action in _whenHubReady)
            {
                action();
            }
            // Nothing is enqueued while the loop runs, because Hub is already set and
            // ApplyWhenHubReady therefore calls actions directly.
            _whenHubReady.Clear();

            Hub.ErrorOccurred += OnDataErrorOccurred;
            Hub.SaveRequested += OnSaveRequested;
            Hub.ConfigXmlReloaded += Hub_DataHubReloaded;
            Hub.TransformRemoved += HubOnTransformRemoved;
            Hub.TransformInputUpdated += HubOnTransformInputUpdated;
            Hub.OpenHelpTopicRequested += OnOpenHelpTopicRequested;
        }

        private void OnOpenHelpTopicRequested(object sender, OpenHelpTopicRequestedEventArgs e)
        {
            OpenHelpTopicRequested?.Invoke(this, e);
        }
        #endregion
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Container = InitContainer();
            if (Container == null)
                return;
            InitializeEditorControl();
            // Reflects whether the XML is valid after the queued loads have run.
            CanCalculateInCurrentState = Hub.IsXmlValid;
            CorrectLoadedConfigXml();
            // Reports notifications as suppressed; PropertyEditorControlsInitializedChanged lifts
            // this once the property editors report that they are initialised.
            RaiseSuppressNotificationsChanged(true);
        }

        /// <summary>
        /// Needs the hub, the view model and valid XML. It passes the current property value to the
        /// hub with the suppress flag set, so a correction written back during the call is not
        /// loaded again.
        /// </summary>
        private void CorrectLoadedConfigXml()
        {
            if (Hub == null || ViewModel == null || !Hub.IsXmlValid)
                return;

            _suppressXmlUpdated = true;
            Hub.CorrectLoadedConfigXml(MatrixTransformAnalysisXml);
            _suppressXmlUpdated = false;
        }

        /// <summary>
        /// Must only be called after the control has loaded, since it uses Hub directly. Unlike
        /// TransformChartIndex, zTransformIndex is used without shifting. It does nothing for
        /// invalid XML or in read-only mode.
        /// </summary>
        public void ActivateTransformProperty(int zTransformIndex, string propertyName)
        {
            if (!Hub.IsXmlValid || IsReadOnly)
                return;
            TabControl.SelectedIndex = 0;
            ViewModel.TransformSectionViewModel.SelectedTransformIndex = zTransformIndex;
            ViewModel.TransformSectionViewModel.Configuration.RaisePropertyActivationRequested(propertyName);
        }


        private void OnDataErrorOccurred(object sender, EditorControlErrorEventArgs e)
        {
            RaiseErrorOccurred(e.ErrorMessage);
        }

        private void Load(string configXml)
        {
            Hub.ApplyConfigXml(configXml, false);
            // Without the Pro license, invalid XML stops here, before any view model exists; valid
            // XML restores the tabs in case an earlier load hid them.
            if (!IsProLicenseAvailable)
            {
                if (!Hub.IsXmlValid)
                {
                    DisplayErrorNotificationPanel();
                    return;
                }
                TabControl.Visibility = Visibility.Visible;
                ConfigurationErrorPanel.Visibility = Visibility.Collapsed;
            }

            // The first load resolves the view model from the container. Later loads that come
            // before full initialisation re-initialise the existing instance instead.
            if (!_isViewModelFullyInitialized)
            {
                if (ViewModel != null)
                {
                    ViewModel.InitViewModels();
                }
                else
                {
                    ViewModel = Container.Resolve<MainWindowViewModel>();
                }
            }

            if (!Hub.IsXmlValid)
            {
                // XML might contain something not allowed. We cannot calculate anything until this has been fixed
                XmlTab.IsSelected = true;
                // Removing the handler before adding it keeps exactly one subscription across
                // repeated invalid loads.
                Hub.ConfigFixed -= ReloadConfigXmlOnFix;
                Hub.ConfigFixed += ReloadConfigXmlOnFix;
            }
            else
            {
                // Only valid XML gets its missing transform settings filled in.
                Hub.FillMissingSettingsInAllTransforms();
            }
            if (!_isViewModelFullyInitialized)
            {
                LayoutRoot.DataContext = ViewModel;
                ViewModel.SetIsReadOnly(IsReadOnly);
                // Returns before the handlers are attached and the flag is set, so the next Load,
                // for example after a fix, runs this block again.
                if (!Hub.IsXmlValid)
                    return;
                ViewModel.TransformSectionViewModel.ShowAllPropertiesChanged += OnShowAllPropertiesChanged;
                ViewModel.PropertyEditorControlsInitializedChanged += PropertyEditorControlsInitializedChanged;
                _isViewModelFullyInitialized = true;
            }
        }

        private void PropertyEditorControlsInitializedChanged(object sender, bool isInitialized)
        {
            // Notifications stay suppressed while the property editors are not initialised:
            // isInitialized false raises true.
            RaiseSuppressNotificationsChanged(!isInitialized);
        }

        private void DisplayErrorNotificationPanel()
        {
            TabControl.Visibility = Visibility.Hidden;
            ConfigurationErrorPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes first, then reloads the fixed XML and refreshes the
        /// calculation state and the correction.
        /// </summary>
        private void ReloadConfigXmlOnFix(object sender, string fixedMtaConfig)
        {
            Hub.ConfigFixed -= ReloadConfigXmlOnFix;
            Load(fixedMtaConfig);
            CanCalculateInCurrentState = Hub.IsXmlValid;

            CorrectLoadedConfigXml();
        }

        private void OnShowAllPropertiesChanged(object sender, EventArgs eventArgs)
        {
            // IsCollapsed is the inverse of ShowAllProperties; the event is raised only when that
            // value actually changes.
            if(IsCollapsed == !ViewModel.TransformSectionViewModel.ShowAllProperties)
                return;
            IsCollapsed = !ViewModel.TransformSectionViewModel.ShowAllProperties;
            IsCollapsedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Validates the hub's current XML. Validation may rewrite configXml through ref, and on
        /// success that version is what gets written to MatrixTransformAnalysisXml. On failure the
        /// message is raised as ErrorOccurred.
        /// </summary>
        private void OnSaveRequested(object sender, EventArgs e)
        {
            var configXml = ((TransformsDataHub)sender).ConfigXml;
            string errorMessage;
            if (((TransformsDataHub)sender).ValidateConfigXml(new ValidationSettings(true), ref configXml,
                out errorMessage))
            {
                // Dispatcher.Invoke runs the property write on the control's UI thread.
                Dispatcher.Invoke(() => UpdateMatrixTransformAnalysisXml(configXml));
            }
            else
            {
                RaiseErrorOccurred(errorMessage);
            }
        }

        /// <summary>
        /// SetCurrentValue keeps any binding on the property. The suppress flag stops the change
        /// callback from reloading this XML into the hub.
        /// </summary>
        private void UpdateMatrixTransformAnalysisXml(string configXml)
        {
            _suppressXmlUpdated = true;
            this.SetCurrentValue(MatrixTransformAnalysisXmlProperty, configXml);
            _suppressXmlUpdated = false;
        }

        private void Hub_DataHubReloaded(object sender, EventArgs e)
        {
            // The hub's reloaded XML is pushed to the property only when the hub allows
            // config-change notifications.
            if (!((TransformsDataHub)sender).AllowRaiseConfigXmlChanged)
                return;
            UpdateMatrixTransformAnalysisXml(((TransformsDataHub)sender).ConfigXml);
        }

        private void HubOnTransformRemoved(object sender, ItemRemovedEventArgs e)
        {
            // Adds one to the zero-based ZIndex so the reported index uses the same shifted
            // numbering as TransformChartIndex; a removed transform at ZIndex 0 is reported as 1.
            var args = new EditorControlTransformsEventArgs(e.ZIndex + 1);
            TransformsChanged?.Invoke(this, args);
        }

        private void HubOnTransformInputUpdated(object sender, EditorControlTransformsEventArgs editorControlTransformsEventArgs)
        {
            TransformsChanged?.Invoke(this, editorControlTransformsEventArgs);
        }

        private void RaiseErrorOccurred(string errorMessage)
        {
            ErrorOccurred?.Invoke(this, new EditorControlErrorEventArgs(errorMessage));
        }

        #endregion Private Members

        #region Xml editor

        private void OnPreviewSelectedTabItemChanged(object sender, PreviewSelectedItemChangedEventArgs e)
        {
            // Preview fires before the selection changes, so XmlTab.IsSelected means the XML tab
            // is the one being left. If saving fails, the switch is cancelled and the user stays
            // on the XML tab.
            if(!XmlTab.IsSelected)
                return;
            if (!XmlSection.Save())
                e.Cancel = true;
        }

        #endregion
    }
}
