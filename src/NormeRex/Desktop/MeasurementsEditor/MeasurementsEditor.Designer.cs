using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.MeasurementsEditor
{
	[System.Windows.TemplatePart(Name = "GridViewControl",Type=typeof(Syncfusion.Windows.Controls.Grid.GridControl))]
	[System.Windows.TemplatePart(Name = "PadViewControlButtonsGrid",Type=typeof(System.Windows.Controls.Grid))]
	[System.Windows.TemplatePart(Name = "PadViewTextBox",Type=typeof(System.Windows.Controls.TextBox))]
	[System.Windows.TemplatePart(Name = "KineticViewPanel",Type=typeof(System.Windows.Controls.Panel))]
	[System.Windows.TemplatePart(Name = "ClearButton",Type=typeof(System.Windows.Controls.Button))]
	[System.Windows.TemplatePart(Name = "MeasurementsChart",Type=typeof(NormeRex.Desktop.AnalysisControls.AnalysisControl))]
	[System.Windows.TemplatePart(Name = "DecimalSeparatorComboBox",Type=typeof(System.Windows.Controls.ComboBox))]
	[System.Windows.TemplatePart(Name = "DataFieldEditor",Type=typeof(Syncfusion.Windows.Controls.Grid.GridControl))]
	[System.Windows.TemplatePart(Name = "MultipleContainerViewPanel",Type=typeof(Syncfusion.Windows.Tools.Controls.TabControlExt))]
	[System.Windows.TemplatePart(Name = "MetaViewScrollViewer",Type=typeof(System.Windows.Controls.ScrollViewer))]
	public partial class MeasurementsEditor : NormeRex.Desktop.Controls.DiCustomControl, Charting.IContainerSelector, System.IDisposable {
		private const string MeasurementsErrorMessage = "Pad View: Measurements data could not be resolved.";
		private const string LayoutErrorMessage = "Pad View: Layout is not yet initialized.";
		private const string FieldDataErrorMessage = "Field data for \"{0}\" must be numeric.";
		private const string DefaultStringFieldValue = "";
		private const string DefaultNumericFieldValue = "0";
		private System.Windows.FrameworkElement rootElement;
		private bool isInitialized;
		private bool isUpdatingSelection;
		private bool isRefreshing;
		private bool isSyncingTabs;
		private bool isLayoutChanging;
		private bool isPadViewLoaded;
		private readonly Charting.ContainerCollection editorBinder;
		private bool isDisposed;
		public static readonly System.Windows.DependencyProperty IsPreviewLayoutProperty;
		public static readonly System.Windows.DependencyProperty DisplaySingleMatrixHeaderProperty;
		public static readonly System.Windows.DependencyProperty SampleNamesProperty;
		public static readonly System.Windows.DependencyProperty IsMultiplePlateAllowedProperty;
		public static readonly System.Windows.DependencyProperty IsMultiplePlateViewProperty;
		private bool suppressPlateViewChange;
		public static readonly System.Windows.DependencyProperty IsMultipleFieldPlateViewProperty;
		public static readonly System.Windows.DependencyProperty SupportedMeasurementsProperty;
		public static readonly System.Windows.DependencyProperty LayoutProperty;
		public static readonly System.Windows.DependencyProperty ContainersProperty;
		public static readonly System.Windows.DependencyProperty FieldContainersProperty;
		public static readonly System.Windows.DependencyProperty SelectedFieldContainerIndexesProperty;
		public static readonly System.Windows.DependencyProperty IsFieldDataReadOnlyProperty;
		public static readonly System.Windows.DependencyProperty IsPadDataReadOnlyProperty;
		public static readonly System.Windows.DependencyProperty PadViewErrorSummaryProperty;
		public static readonly System.Windows.DependencyProperty HasPadViewErrorsProperty;
		public static readonly System.Windows.DependencyProperty FieldErrorSummaryProperty;
		public static readonly System.Windows.DependencyProperty HasFieldErrorsProperty;
		public static readonly System.Windows.DependencyProperty IsReadOnlyProperty;
		public static readonly System.Windows.DependencyProperty SelectedTabIndexProperty;
		public static readonly System.Windows.DependencyProperty MetaProperty;
		public static readonly System.Windows.DependencyProperty DataFontFamilyProperty;
		public static readonly System.Windows.DependencyProperty UserInputCommandProperty;
		public static readonly System.Windows.DependencyProperty IsChartAllowedProperty;
		public static readonly System.Windows.DependencyProperty IsSourceTabAllowedProperty;
		public static readonly System.Windows.DependencyProperty MeasurementsSourceProperty;
		public static readonly System.Windows.DependencyProperty IsContainerIDsTabAllowedProperty;
		public static readonly System.Windows.DependencyProperty ContainerIDsProperty;
		public static readonly System.Windows.DependencyProperty IsContainerIDsReadOnlyProperty;
		public static readonly System.Windows.DependencyProperty ContainerSubsetProperty;
		public static readonly System.Windows.DependencyProperty IsDataFieldTabAllowedProperty;
		public static readonly System.Windows.DependencyProperty EndEventExecutorProperty;
		public static readonly System.Windows.DependencyProperty CellsProperty;
		public static readonly System.Windows.DependencyProperty FieldCellsProperty;
		public static readonly System.Windows.DependencyProperty MetaCellsProperty;
		private Syncfusion.Windows.Tools.Controls.TabControlExt mainTabControl;
		private System.Windows.Controls.TextBox padViewTextBox;
		private System.Windows.Controls.Grid padViewButtonsGrid;
		private System.Windows.Controls.Button clearButton;
		private NormeRex.Desktop.LayoutGrid.ILayoutVisual gridView;
		private System.Windows.Controls.TextBlock padStatusText;
		private System.Windows.Controls.Panel kineticViewPanel;
		private System.Windows.Controls.Panel padViewPanel;
		private System.Windows.Controls.TextBlock fieldStatusText;
		private System.Windows.Controls.Panel platePlateSelectionPanel;
		private System.Windows.Controls.ComboBox decimalSeparatorComboBox;
		private int decimalSeparatorIndex;
		private System.Windows.Controls.Panel fieldViewPanel;
		private System.Windows.Controls.ComboBox plateMatrixSelectionCombo;
		private int plateSelectedIndex;
		private System.Windows.Controls.Primitives.ToggleButton plateListViewButton;
		private System.Windows.Controls.Primitives.ToggleButton fieldToggle;
		private System.Windows.Controls.Panel chartPanel;
		private System.Windows.Controls.ComboBox fieldPlateSelector;
		private int fieldPlateIndex;
		private System.Windows.Controls.ComboBox metaSelector;
		private int metaIndex;
		private NormeRex.IndexedItem selectedContainerItem;
		private System.Windows.Controls.ScrollViewer metaScrollViewer;
		private Syncfusion.Windows.Controls.Grid.GridControl kineticGrid;
		private Syncfusion.Windows.Tools.Controls.TabItemExt padTabItem;
		private Syncfusion.Windows.Tools.Controls.TabItemExt endpointTab;
		private Syncfusion.Windows.Tools.Controls.TabItemExt fieldTabItem;
		private System.Windows.Controls.ComboBox decimalSeparatorCombo;
		private NormeRex.Desktop.AnalysisControls.AnalysisControl chartControl;
		private Syncfusion.Windows.Tools.Controls.TabItemExt chartTabItem;
		private NormeRex.Desktop.Controls.TextView sourceTextView;
		private SpreadsheetGear.Windows.Controls.WorkbookView workbookView;
		private Syncfusion.Windows.Tools.Controls.TabItemExt sourceTabItem;
		private NormeRex.Desktop.Controls.ContainerIdsEditor containerIdsEditor;
		private Syncfusion.Windows.Tools.Controls.TabItemExt containerIdsTabItem;
		private NormeRex.Desktop.LayoutGrid.ILayoutVisual dataFieldEditor;
		private System.Windows.Controls.MenuItem clearMenuItem2;
		private System.Windows.Controls.MenuItem clearMenuItem;
		private NormeRex.Data.Pmc.DataPointReference selectedDataPoint;
		private System.Windows.Controls.Panel containerSubsetPanel;
		private System.Windows.Controls.ComboBox containerSelector;
		private int containerIndex;
		private System.Windows.Controls.Primitives.ToggleButton fieldListViewButton;
		private System.Windows.Controls.Primitives.ToggleButton fieldColoringButton;
		private NormeRex.Data.Layout.LayoutDetails.Layout layout;
		private readonly System.Windows.Threading.DispatcherTimer autoRefreshTimer;
		private bool isAutoRefreshing;
		private const int PadTabIndex = 0;
		private const int PlateTabIndex = 1;
		private const int FieldTabIndex = 2;
		private const int ChartTabIndex = 3;
		private const int MetaTabIndex = 4;
		private const int SourceTabIndex = 5;
		private const int ContainerIdsTabIndex = 6;
		private Action<NormeRex.Data.Pmc.FlagReference> flagChangedHandler;
		private bool isFlagging;
		private bool isPreviewing;
		private bool isChartRefreshing;
		private bool isSelectionSyncing;
		private System.Collections.Generic.IReadOnlyList<Syncfusion.Windows.Controls.Grid.GridRangeInfo> selectedRanges;
		private bool isGridDirty;
		private bool isDataLoading;
		/// <summary>
		/// Initializes static members of the <see cref="MeasurementsEditor" /> class.
		/// </summary>
		static MeasurementsEditor() {
			IsPreviewLayoutProperty = 
			System.Windows.DependencyProperty.Register("IsPreviewLayout",
				typeof(bool),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(false));
			DisplaySingleMatrixHeaderProperty = 
			System.Windows.DependencyProperty.Register("DisplaySingleMatrixHeader",
				typeof(bool),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(false));
			SampleNamesProperty = System.Windows.DependencyProperty.Register(
				"SampleNames", 
				typeof(NormeRex.Data.Assays.SampleDataCollection), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnSampleNamesChanged));
			IsMultiplePlateAllowedProperty = System.Windows.DependencyProperty.Register(
				"IsMultiplePlateAllowed", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(true, OnIsMultiplePlateAllowedChanged));
			IsMultiplePlateViewProperty = System.Windows.DependencyProperty.Register(
				"IsMultiplePlateView", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnContainersPropertyChanged));
			IsMultipleFieldPlateViewProperty = System.Windows.DependencyProperty.Register(
				"IsMultipleFieldPlateView", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnLayoutDetailsPropertyChanged));
			SupportedMeasurementsProperty = System.Windows.DependencyProperty.Register(
				"SupportedMeasurements", 
				typeof(NormeRex.Data.SupportedMeasurements), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, (d, e) => InitializeEditor(d)));
			LayoutProperty = System.Windows.DependencyProperty.Register(
				"Layout", 
				typeof(NormeRex.Data.Layout.LayoutDetails.BaseLayout), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnPlateLayoutPropertyChanged));
			ContainersProperty = System.Windows.DependencyProperty.Register(
				"Containers",
				typeof(NormeRex.Data.Pmc.Containers<double>), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnContainersChanged));
			FieldContainersProperty = System.Windows.DependencyProperty.Register(
				"FieldContainers",
				typeof(NormeRex.Data.Pmc.FieldContainers), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnFieldContainersChanged));
			SelectedFieldContainerIndexesProperty = System.Windows.DependencyProperty.Register(
				"SelectedFieldContainerIndexes",
				typeof(List<uint>), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(OnWellMeasurementsPropertyChanged));
			IsFieldDataReadOnlyProperty = System.Windows.DependencyProperty.Register(
				"IsFieldDataReadOnly",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnFieldDataReadOnlyChanged));
			IsPadDataReadOnlyProperty = System.Windows.DependencyProperty.Register(
				"IsPadDataReadOnly",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, IsPadDataReadOnlyChangedCallback));
			PadViewErrorSummaryProperty = System.Windows.DependencyProperty.Register(
				"PadViewErrorSummary",
				typeof(string), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata((object)null));
			HasPadViewErrorsProperty = System.Windows.DependencyProperty.Register(
				"HasPadViewErrors",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false));
			FieldErrorSummaryProperty = System.Windows.DependencyProperty.Register(
				"FieldErrorSummary",
				typeof(string), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata((object)null));
			HasFieldErrorsProperty = System.Windows.DependencyProperty.Register(
				"HasFieldErrors",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false));
			IsReadOnlyProperty = System.Windows.DependencyProperty.Register(
				"IsReadOnly",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, IsReadOnlyChangedCallback));
			SelectedTabIndexProperty = System.Windows.DependencyProperty.Register(
				"SelectedTabIndex", 
				typeof(int), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(-1, OnSelectedTabIndexPropertyChanged));
			MetaProperty = System.Windows.DependencyProperty.Register("Meta", 
				typeof(IEnumerable<NormeRex.PlugIns.ImportMethod.MetaData>), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnMetaChanged));
			DataFontFamilyProperty = System.Windows.DependencyProperty.Register(
				"DataFontFamily", 
				typeof(System.Windows.Media.FontFamily), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnDataFontFamilyPropertyChanged));
			UserInputCommandProperty = System.Windows.DependencyProperty.Register(
				"UserInputCommand", 
				typeof(System.Windows.Input.ICommand), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata((object)null));
			IsChartAllowedProperty = System.Windows.DependencyProperty.Register(
				"IsChartAllowed", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(true, OnIsKineticGridAllowedPropertyChanged));
			IsSourceTabAllowedProperty = System.Windows.DependencyProperty.Register(
				"IsSourceTabAllowed", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnIsSourceTabAllowedPropertyChanged));
			MeasurementsSourceProperty = System.Windows.DependencyProperty.Register(
				"MeasurementsSource", 
				typeof(string), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(string.Empty, OnWellMeasurementsResetPropertyChanged));
			IsContainerIDsTabAllowedProperty = System.Windows.DependencyProperty.Register(
				"IsContainerIDsTabAllowed", 
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnIsContainerIDsTabAllowedPropertyChanged));
			ContainerIDsProperty = System.Windows.DependencyProperty.Register(
				"ContainerIDs",
				typeof(IEnumerable<string>),
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnContainerIDsPropertyChanged));
			IsContainerIDsReadOnlyProperty = System.Windows.DependencyProperty.Register(
				"IsContainerIDsReadOnly",
				typeof(bool), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(false, OnIsContainerIDsReadOnlyPropertyChanged));
			ContainerSubsetProperty = System.Windows.DependencyProperty.Register(
				"ContainerSubset",
				typeof(string), 
				typeof(MeasurementsEditor), 
				new System.Windows.PropertyMetadata(null, OnContainerSubsetPropertyChanged));
			IsDataFieldTabAllowedProperty = System.Windows.DependencyProperty.Register(
				"IsDataFieldTabAllowed",
				typeof(bool),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(false, OnIsDataFieldTabAllowedPropertyChanged));
			EndEventExecutorProperty = System.Windows.DependencyProperty.Register(
				"EndEventExecutor", 
				typeof(NormeRex.Common.Desktop.ApplicationHelpers.InnerEventExecutor),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(null, EndEventExecutorChanged));
			CellsProperty = System.Windows.DependencyProperty.Register(
				"Cells",
				typeof(IReadOnlyList<System.Tuple<object, System.Drawing.Color, int, int, string, bool>>),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(new List<System.Tuple<object, System.Drawing.Color, int, int, string, bool>>()));
			FieldCellsProperty = System.Windows.DependencyProperty.Register(
				"FieldCells",
				typeof(IReadOnlyList<System.Tuple<object, System.Drawing.Color, int, int, string, bool>>),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata(new List<System.Tuple<object, System.Drawing.Color, int, int, string, bool>>()));
			MetaCellsProperty = System.Windows.DependencyProperty.Register(
				"MetaCells",
				typeof(List<System.Tuple<string, string>>),
				typeof(MeasurementsEditor),
				new System.Windows.PropertyMetadata((object)null));
			System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MeasurementsEditor), new System.Windows.FrameworkPropertyMetadata(typeof(MeasurementsEditor)));
		}
		private readonly NormeRex.Common.Desktop.IProgressNotification progressNotifier = new NoOpProgressNotification();
		private readonly List<NormeRex.Data.Pmc.DataPointReference> pendingDataPoints = new List<NormeRex.Data.Pmc.DataPointReference>();
		private readonly DelayOperationEngine delayEngine = new DelayOperationEngine(300d);
		private readonly Dictionary<int, bool> rowVisibility = new Dictionary<int, bool>();
		private readonly System.Globalization.CultureInfo cultureInfo = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
		public MeasurementsEditor() {
			editorBinder = new Charting.ContainerCollection(this);
			this.Unloaded += OnUnloaded;
			delayEngine.Elapsed += OnPadTextChanged;
			autoRefreshTimer = new System.Windows.Threading.DispatcherTimer(
				System.TimeSpan.FromMilliseconds(200d),
				System.Windows.Threading.DispatcherPriority.ContextIdle,
				OnAutoRefreshTimerTick,
				Dispatcher);
		}
		private NormeRex.Data.Persistence.ExportType ExportType {
			get {
				return NormeRex.Data.Persistence.ExportType.LocalCultureFormatted;
			}
		}
	}
}
