/*
 * A WPF user control that hosts a SciChart surface for analysis charts and exposes its settings as
 * dependency properties, routed events and notifying properties for binding. The static
 * constructor registers the properties and events, the license key and a shared English pluralizer
 * before any instance exists. Each instance then wires two delay engines to refreshes at different
 * dispatcher priorities and, once the chart surface has loaded, locates its annotation overlay and
 * inserts a reset-zoom button. Setting CurrentTagKey pushes a pluralized key name and the key's
 * values into bindable state, while the visibility properties decide which tag-panel and toolbar
 * buttons appear.
 */
using NormeRex.Desktop.AnalysisControls.CustomEventArgs;
using NormeRex.Desktop.AnalysisControls.Tags;
using NormeRex.Desktop.AnalysisControls.UserControls;
using NormeRex.Desktop.Controls;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity.Design.PluralizationServices;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Common;
using SciChart.Charting.Themes;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.ChartModifiers;
using Charting;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using SciChart.Drawing.Common;


namespace NormeRex.Desktop.AnalysisControls
{
    public partial class AnalysisControl : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Private fields

        private readonly System.Windows.Media.Color DefaultMarkerColor = System.Windows.Media.Colors.Red;
        private readonly System.Windows.Media.Color DefaultLineColor = System.Windows.Media.Colors.Black;
        private readonly System.Windows.Media.Color defaultForeground = System.Windows.Media.Colors.Red;

        private bool isSeriesLoading;
        private bool kineticSubsetSelection;
        private bool _show5Pl;
        private bool _showLinearRegression;
        private bool _showStandardInterpolation;
        private bool _showCriticalPoints;
        
        /// <summary>
        /// The two engines differ only in the value passed in (1000 versus 100); the constructor
        /// routes this one to RefreshOnNormalPriority and the other to RefreshOnSendPriority.
        /// </summary>
        private readonly DelayOperationEngine resizeDelay = new DelayOperationEngine(1000);
        private readonly DelayOperationEngine fastDelayEngine = new DelayOperationEngine(100);
        private const double DefaultVisibilityRangeBackingCoefficient = 0.03;
        private const double DefaultMoveableSeriesBoundariesBackingCoefficient = 0.01;
        private const double F3FormattingZero = 0.01;
        private const double MinBacking = 0.00000000001;

        private const int DefaultLineWidth = 1;
        private const double DefaultPointMarkerSize = 10;
        private const double DefaultKineticMarkerSize = 5;

        private const Marker DefaultMarkerType = Marker.Circle;

        private AnnotationSurface AnnotationOverlay;
        private Button ResetZoomButton;

        /// <summary>
        /// Fixed lookup from an integer key (0 to 3) to a label-provider instance; each instance is
        /// created once per control and reused.
        /// </summary>
        private readonly Dictionary<int, NumericLabelProvider> labelProviders = new Dictionary<int, NumericLabelProvider>
        {
            {0, new ScaledLabelProvider()},
            {1, new PlainNumericLabelProvider()},
            {2, new ScaledDecimalLabelProvider()},
            {3, new ScaledDecimalLabelProviderAlt()}
        };

        private readonly object chartLock = new object();

        private const string Calculated4PlType = "4PL";
        private const string Calculated5PlType = "5PL";
        private const string LinearRegression = "Linear Regression";

        private const int DefaultScalesIndex = 1;

        private const string MeasurementsChartName = "Chart1";

        private PropertyChangedEventHandler propertyChangedHandler;
        private bool isUpdatingScales;
        private bool initialized;
        #endregion

        #region Public fields
        public static readonly DependencyProperty ContainerProperty;
        public static readonly DependencyProperty CurrentTagValuesProperty;

        #endregion

        #region Ctor

        /// <summary>
        /// Dependency properties and routed events must be registered once per type before any
        /// instance reads them, which is why they are assigned here rather than in field
        /// initializers spread across the file.
        /// </summary>
        static AnalysisControl()
        {
            ContainerProperty = DependencyProperty.Register(
                nameof(Container),
                typeof(IDependencyContainer),
                typeof(AnalysisControl));

            CurrentTagValuesProperty = DependencyProperty.Register(
                nameof(CurrentTagValues),
                typeof(IEnumerable<TagValue>),
                typeof(AnalysisControl));

            // FlagType defaults to Medium when nothing is bound or set.
            FlagTypeProperty = DependencyProperty.Register(
                nameof(FlagType),
                typeof(FlagSizeEnum),
                typeof(AnalysisControl),
                new PropertyMetadata(FlagSizeEnum.Medium));

            TagsSelectionProperty = DependencyProperty.Register(
                nameof(TagsSelection),
                typeof(TagValuesSelectionEnum),
                typeof(AnalysisControl));

            // The change callback swaps the rasterizer; WPF does not raise it for the default
            // value itself, so it only runs once RenderSurface is changed away from
            // HighSpeedRenderSurface or set again after that.
            RenderSurfaceProperty = DependencyProperty.Register(
                "RenderSurface",
                typeof(RenderSurfaceEnum),
                typeof(AnalysisControl),
                new UIPropertyMetadata(RenderSurfaceEnum.HighSpeedRenderSurface, OnRenderSurfaceChanged));

            TagSelectionProperty = DependencyProperty.Register(
                "TagSelection",
                typeof(TagSelection),
                typeof(AnalysisControl),
                new UIPropertyMetadata(TagSelection.Normal));

            ShowPropertiesProperty = DependencyProperty.Register(
                nameof(ShowProperties),
                typeof(bool),
                typeof(AnalysisControl),
                new FrameworkPropertyMetadata(false));

            // A reference-type default in PropertyMetadata is one object shared by every instance
            // of the control, so the instance constructor replaces it per control.
            FlaggablePointsProperty = DependencyProperty.Register(
                nameof(FlaggablePoints),
                typeof(Dictionary<Point, Tuple<Point, bool>>),
                typeof(AnalysisControl),
                new PropertyMetadata(new Dictionary<Point, Tuple<Point, bool>>()));

            // Both routed events bubble, so a handler on any ancestor element receives them.
            SelectorPositionChangedEvent = EventManager.RegisterRoutedEvent("SelectorPositionChanged",
                RoutingStrategy.Bubble, typeof(SelectorPositionChangedRoutedEventHandler), typeof(AnalysisControl));

            PointFlagChangedEvent = EventManager.RegisterRoutedEvent("PointFlagChanged",
                RoutingStrategy.Bubble, typeof(PointFlagChangedRoutedEventHandler), typeof(AnalysisControl));



            // The runtime key is set in the static constructor so it is in place before the first
            // chart surface is built by InitializeComponent.
            SciChartSurface.SetRuntimeLicenseKey("<SCICHART_RUNTIME_LICENSE_KEY>");

            // One pluralizer for en-us serves all instances; CurrentTagKey uses it to turn a key
            // name into its plural label.
            PluralizationService = PluralizationService.CreateService(new System.Globalization.CultureInfo("en-us"));
        }

        public AnalysisControl()
        {
            InitializeComponent();
            // SetCurrentValue gives this instance its own dictionary instead of the shared
            // metadata default, without overriding a binding or style value set later; without it,
            // flags added on one chart would appear on every chart.
            SetCurrentValue(FlaggablePointsProperty, new Dictionary<Point, Tuple<Point, bool>>());

            // Slow (resize) and fast timers feed different refresh paths; see the field
            // declarations for the pairing.
            resizeDelay.Elapsed += OnSlowDelayElapsed;
            fastDelayEngine.Elapsed += OnFastDelayElapsed;

            CustomSeriesCollection = new ObservableCollection<CustomSeriesInfo>();
            TagKeys = new ObservableCollection<TagKey>();
            // Loaded can fire more than once, for example when the control is re-added to the
            // visual tree; the overlay lookup and size update run each time, while
            // AddResetZoomButton exits early once its button exists.
            ChartSurface.Loaded += (o, e) =>
            {
                AnnotationOverlay = FindAnnotationSurface(ChartSurface);
                UpdateAnnotationOverlaySize();
                AddResetZoomButton();
            };
            ChartSurface.SizeChanged += OnSciChartSurfaceSizeChanged;

            // One array feeds both combo boxes, so they list the same entries in the same order.
            var items = ModelExtensions.GetUserFriendlyNamesFromEnum<XAxisTimeViewType>().ToArray();
            SeriesComboBox.ItemsSource = items;
            AxisComboBox.ItemsSource = items;
        }

        #endregion

        #region Services
        /// <summary>
        /// Static and read-only, assigned once in the static constructor.
        /// </summary>
        private static PluralizationService PluralizationService { get; }
        #endregion

        #region DependencyProperties
        public IDependencyContainer Container
        {
            get => (IDependencyContainer)GetValue(ContainerProperty);
            set => SetValue(ContainerProperty, value);
        }

        public IEnumerable<TagValue> CurrentTagValues
        {
            get => (IEnumerable<TagValue>)GetValue(CurrentTagValuesProperty);
            set => SetValue(CurrentTagValuesProperty, value);
        }

        public static readonly DependencyProperty FlagTypeProperty;
        public FlagSizeEnum FlagType
        {
            get => (FlagSizeEnum)GetValue(FlagTypeProperty);
            set => SetValue(FlagTypeProperty, value);
        }

        public static readonly DependencyProperty TagsSelectionProperty;
        public TagValuesSelectionEnum TagsSelection
        {
            get => (TagValuesSelectionEnum)GetValue(TagsSelectionProperty);
            set => SetValue(TagsSelectionProperty, value);
        }

        public static readonly DependencyProperty RenderSurfaceProperty;

        public RenderSurfaceEnum RenderSurface
        {
            get => (RenderSurfaceEnum)GetValue(RenderSurfaceProperty);
            set => SetValue(RenderSurfaceProperty, value);
        }

        public static readonly DependencyProperty TagSelectionProperty;

        public TagSelection TagSelection
        {
            get => (TagSelection)GetValue(TagSelectionProperty);
            set => SetValue(TagSelectionProperty, value);
        }

        public static readonly DependencyProperty ShowPropertiesProperty;

        public bool ShowProperties
        {
            get => (bool)GetValue(ShowPropertiesProperty);
            set => SetValue(ShowPropertiesProperty, value);
        }
        #endregion
        #region Public Properties
        private string chartId;
        public string ChartId
        {
            get => chartId;
            private set => chartId = value;
        }

        private ObservableCollection<CustomSeriesInfo> customSeriesCollection;

        public ObservableCollection<CustomSeriesInfo> CustomSeriesCollection
        {
            get => customSeriesCollection;
            set => customSeriesCollection = value;
        }

        private ObservableCollection<TagKey> tagKeys;
        public ObservableCollection<TagKey> TagKeys
        {
            get => tagKeys;
            set => tagKeys = value;
        }

        private TagKey currentTagKey;

        /// <summary>
        /// Setting a key updates three things in order: the plural name (which raises its own
        /// notification), the CurrentTagValues dependency property, then the CurrentTagKey
        /// notification. The value must be non-null, since its Name is read straight away.
        /// </summary>
        public TagKey CurrentTagKey
        {
            get => currentTagKey;
            set
            {
                currentTagKey = value;
                CurrentTagKeyNamePlural = PluralizationService.Pluralize(currentTagKey.Name);
                CurrentTagValues = currentTagKey.Values;
                OnPropertyChanged(nameof(CurrentTagKey));
            }
        }

        private string currentTagKeyNamePlural;

        public string CurrentTagKeyNamePlural
        {
            get => currentTagKeyNamePlural;
            set
            {
                currentTagKeyNamePlural = value;
                OnPropertyChanged(nameof(CurrentTagKeyNamePlural));
            }
        }

        private Visibility tagPanelVisibility;
        public Visibility TagPanelVisibility
        {
            // With no tag keys the panel reports Collapsed whatever value was last stored, and the
            // stored value returns once keys exist.
            get => TagKeys.Any() ? tagPanelVisibility : Visibility.Collapsed;
            set
            {
                tagPanelVisibility = value;
                // ShowTagPanelButtonVisibility is derived from this field, so both notifications
                // are raised together to keep the panel and its show button in sync.
                OnPropertyChanged(nameof(TagPanelVisibility));
                OnPropertyChanged(nameof(ShowTagPanelButtonVisibility));
            }
        }

        /// <summary>
        /// The show button is visible only when tag keys exist and the panel is not visible.
        /// Example: keys present with the panel Collapsed gives Visible; keys present with the
        /// panel Visible, or no keys at all, gives Collapsed.
        /// </summary>
        public Visibility ShowTagPanelButtonVisibility =>
            (TagKeys.Any() ? tagPanelVisibility != Visibility.Visible ? Visibility.Visible : Visibility.Collapsed : Visibility.Collapsed);

        private Visibility showPropertiesButtonVisibility;
        public Visibility ShowPropertiesButtonVisibility
        {
            get => showPropertiesButtonVisibility;
            set
            {
                showPropertiesButtonVisibility = value;
                OnPropertyChanged(nameof(ShowPropertiesButtonVisibility));
            }
        }

        /// <summary>
        /// Starts Collapsed, so the save-to-library button stays hidden until a caller sets it.
        /// </summary>
        private Visibility saveToLibraryVisibility = Visibility.Collapsed;
        public Visibility SaveToLibraryButtonVisibility
        {
            get => saveToLibraryVisibility;
            set
            {
                saveToLibraryVisibility = value;
                OnPropertyChanged(nameof(SaveToLibraryButtonVisibility));
            }
        }

        private Visibility libraryCurveDetailsVisibility = Visibility.Collapsed;
        public Visibility LibraryCurveDetailsButtonVisibility
        {
            get => libraryCurveDetailsVisibility;
            set
            {
                libraryCurveDetailsVisibility = value;
                OnPropertyChanged(nameof(LibraryCurveDetailsButtonVisibility));
            }
        }

        private ChartType chartKind;

        private ChartType Chart
        {
            get => chartKind;
            set => chartKind = value;
        }
        #endregion

        #region Flaggable Points
        public static readonly DependencyProperty FlaggablePointsProperty;

        /// <summary>
        /// Keyed by Point; each value pairs a second Point with a flag. The instance constructor
        /// gives each control its own dictionary.
        /// </summary>
        public Dictionary<Point, Tuple<Point, bool>> FlaggablePoints
        {
            get => (Dictionary<Point, Tuple<Point, bool>>)GetValue(FlaggablePointsProperty);
            set => SetValue(FlaggablePointsProperty, value);
        }


        public static readonly RoutedEvent SelectorPositionChangedEvent;

        public event SelectorPositionChangedRoutedEventHandler SelectorPositionChanged
        {
            add => AddHandler(SelectorPositionChangedEvent, value);
            remove => RemoveHandler(SelectorPositionChangedEvent, value);
        }

        public static readonly RoutedEvent PointFlagChangedEvent;

        public event PointFlagChangedRoutedEventHandler PointFlagChanged
        {
            add => AddHandler(PointFlagChangedEvent, value);
            remove => RemoveHandler(PointFlagChangedEvent, value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Optional callback; LogError invokes it with the message after writing to the logger.
        /// </summary>
        public Action<string> ErrorOccurred;
        /// <summary>
        /// Writes the message and exception to the shared logger first, then notifies ErrorOccurred
        /// if anyone subscribed; with no subscriber only the log entry is made.
        /// </summary>
        private void LogError(string errorMessage, Exception exc)
        {
            NormeRex.Common.Logger.Error(errorMessage, exc);
            ErrorOccurred?.Invoke(errorMessage);
        }

        private EventHandler showPropertiesClickHandler;
        /// <summary>
        /// Explicit add and remove store subscribers in a private delegate field, so code in the
        /// control can invoke that field directly.
        /// </summary>
        public event EventHandler ShowPropertiesClick
        {
            add => showPropertiesClickHandler += value;
            remove => showPropertiesClickHandler -= value;
        }

        private EventHandler<MatrixXAxisTimeViewType> scaleChangedHandler;
        public event EventHandler<MatrixXAxisTimeViewType> ScaleChanged
        {
            add => scaleChangedHandler += value;
            remove => scaleChangedHandler -= value;
        }

        public Action SaveToLibraryClick;
        public Action LibraryCurveDetailsClick;

        #endregion

        #region Private methods

        /// <summary>
        /// Detaches OnSurfaceRendered from the current rasterizer before replacing it, so the
        /// discarded surface no longer calls back into this control. The new surface is hooked
        /// before it is assigned, so its first render is seen. Values outside the three cases leave
        /// newSurface null and keep the current surface.
        /// </summary>
        private static void OnRenderSurfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chartControl = d as AnalysisControl;
            if (chartControl == null)
                return;
            var currRenderSurface = chartControl.ChartSurface.RenderSurface as RenderSurfaceBase;
            if (currRenderSurface != null)
                currRenderSurface.Rendered -= chartControl.OnSurfaceRendered;

            RenderSurfaceBase newSurface = null;
            switch (chartControl.RenderSurface)
            {
                case RenderSurfaceEnum.HighQualityRenderSurface:
                    newSurface = new SciChart.Drawing.HighQualityRasterizer.HighQualityRenderSurface();
                    break;
                case RenderSurfaceEnum.HighSpeedRenderSurface:
                    newSurface = new SciChart.Drawing.HighSpeedRasterizer.HighSpeedRenderSurface();
                    break;
                case RenderSurfaceEnum.XamlRenderSurface:
                    newSurface = new SciChart.Drawing.XamlRasterizer.XamlRenderSurface();
                    break;
            }

            if (newSurface != null)
            {
                newSurface.Rendered += chartControl.OnSurfaceRendered;
                chartControl.ChartSurface.RenderSurface = newSurface;
            }
        }
        /// <summary>
        /// Once the template is applied, the Container dependency property is handed on to
        /// ChartSettings, so ChartSettings sees the container value held at that moment.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ChartSettings.Container = Container;
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Timer callback for the fast engine; forwards to the send-priority refresh.
        /// </summary>
        private void OnFastDelayElapsed(object state)
        {
            RefreshOnSendPriority();
        }

        /// <summary>
        /// Timer callback for the resize engine; forwards to the normal-priority refresh.
        /// </summary>
        private void OnSlowDelayElapsed(object state)
        {
            RefreshOnNormalPriority();
        }

        /// <summary>
        /// Puts the reset-zoom button into the first Grid found under the chart's PolarPanel.
        /// Nothing is created if the panel is not in the visual tree yet, and the button check
        /// makes repeat calls from later Loaded events return early.
        /// </summary>
        private void AddResetZoomButton()
        {
            var polarPanel = SciChart.Charting.Common.Extensions.DependencyObjectExtensions.FindVisualChild<PolarPanel>(ChartSurface);
            if (polarPanel == null)
                return;
            var gridRoot = SciChart.Charting.Common.Extensions.DependencyObjectExtensions.FindVisualChild<Grid>(polarPanel);
            if (ResetZoomButton != null)
                return;

            // The button starts Collapsed and sits in the top-left corner with a 10-unit margin.
            ResetZoomButton = new Button
            {
                Width = 70,
                Height = 30,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                FontSize = 12,
                Margin = new Thickness(10),
                Content = "Reset zoom",
                Visibility = Visibility.Collapsed
            };
            ResetZoomButton.Click += OnResetZoom;

            // The button is only attached when a Grid was found under the panel.
            gridRoot?.Children.Add(ResetZoomButton);
        }
        #endregion
    }
}
