/*
 * Provides a WPF control for editing calibrator concentrations across several analytes in two
 * linked grids. The plex grid lists each container name as an analyte row with a start
 * concentration and a unit. The concentration grid shows one value per calibrator for the selected
 * analyte, with the calibrators taken from the layout's standard sample type. When IsSequence is
 * true, each series is computed as start × Factor raised to the calibrator index, or to its
 * negative when dividing; otherwise the values are typed, pasted or set through
 * SetAnalyteConcentrations. Property callbacks, grid events and button clicks all lead into a few
 * shared update methods, and several boolean flags stop the control's own writes from re-entering
 * those updates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using App.Ui;
using log4net;
using NormeRex.Common;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.SeriesTableEditor
{
    /// <summary>
    /// The attributes declare the template parts the control looks up by name. OnApplyTemplate also
    /// looks up the factor box, the operation and equal-units toggles, the equal-units text box and
    /// both scroll viewers, and it skips any part that is missing from the template.
    /// </summary>
    [TemplatePart(Name = "PlexOptionsPanel", Type = typeof(Grid))]
    [TemplatePart(Name = "PasteConcentrationsButton", Type = typeof(Button))]
    [TemplatePart(Name = "OperationsPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "ConcentrationsOptionsPanel", Type = typeof(Grid))]
    [TemplatePart(Name = "ConcentrationsGrid", Type = typeof(GridControl))]
    [TemplatePart(Name = "PlexGrid", Type = typeof(GridControl))]
    [TemplatePart(Name = "PasteUnitsButton", Type = typeof(Button))]
    [TemplatePart(Name = "PasteStartConcsButton", Type = typeof(Button))]
    public class MultiplexConcentrationsEditor : Control
    {
        #region Fields

        /// <summary>
        /// Holds cell tuples keyed by int. The plex grid's query handler passes this dictionary to
        /// CollectCellTuples on every cell it styles. Its default value is null, so the instance
        /// constructor assigns a fresh dictionary to each control.
        /// </summary>
        public static readonly DependencyProperty PlexCellsProperty = DependencyProperty.Register("PlexCells", typeof(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)));
        public static readonly DependencyProperty ConcentrationCellsProperty = DependencyProperty.Register("ConcentrationCells", typeof(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)));
        /// <summary>
        /// When a new Layout arrives, the callback rebuilds the calibrator labels, regenerates the
        /// series and resizes both grids.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register("Layout", typeof(Layout), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(Layout), OnLayoutPropertyChanged));
        public static readonly DependencyProperty ContainerNamesProperty = DependencyProperty.Register("ContainerNames", typeof(IEnumerable<string>), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(IEnumerable<string>), OnContainerNamesPropertyChanged));
        public static readonly DependencyProperty StartConcentrationsProperty = DependencyProperty.Register("StartConcentrations", typeof(IEnumerable<double>), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(IEnumerable<double>), OnStartConcentrationsPropertyChanged));
        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(IEnumerable<string>), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(default(IEnumerable<string>), OnUnitsPropertyChanged));
        /// <summary>
        /// Factor is the base of the power applied per calibrator index, and it defaults to 0. With
        /// 0 in multiplication mode, calibrator 0 keeps the start value and every later calibrator
        /// becomes 0. In division mode, Math.Pow(0, -1) gives +∞, so later calibrators become
        /// infinite.
        /// </summary>
        public static readonly DependencyProperty FactorProperty = DependencyProperty.Register("Factor", typeof(double), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(0.0, OnFactorPropertyChanged));
        public static readonly DependencyProperty OperationTypeProperty = DependencyProperty.Register("OperationType", typeof(OperationType), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(OperationType.Multiplication, OnOperationTypePropertyChanged));
        /// <summary>
        /// A value of 0 or 1 selects the first sample type whose inherent type is Standard. Any
        /// larger value selects the sample type whose Id equals it (see
        /// UpdateAnalyteConcentrationsProperty).
        /// </summary>
        public static readonly DependencyProperty StandardTypeProperty = DependencyProperty.Register("StandardType", typeof(int), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(0, OnStandardTypePropertyChanged));
        public static readonly DependencyProperty FormattingTypeProperty = DependencyProperty.Register("FormattingType", typeof(assayMatrixNumericalFormattingType), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(assayMatrixNumericalFormattingType.SignificantFigures));
        public static readonly DependencyProperty FormattingPrecisionProperty = DependencyProperty.Register("FormattingPrecision", typeof(int), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(6));
        /// <summary>
        /// Pads missing start concentrations and replaces unparseable pasted lines. Its default of
        /// NaN is shown in the grid as the red "Not Specified" label.
        /// </summary>
        public static readonly DependencyProperty DefaultStartConcentrationProperty = DependencyProperty.Register("DefaultStartConcentration", typeof(double), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(double.NaN));
        /// <summary>
        /// Sequence mode is on by default, so concentrations are computed from the start values
        /// until a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty IsSequenceProperty = DependencyProperty.Register("IsSequence", typeof(bool), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(true, OnIsSequencePropertyChanged));
        public static readonly DependencyProperty IsEqualUnitsProperty = DependencyProperty.Register("IsEqualUnits", typeof(bool), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(false, OnIsEqualUnitsPropertyChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(MultiplexConcentrationsEditor), new PropertyMetadata(false, IsReadOnlyChangedCallback));

        private const string PlexGridRightColumnHeader = "Conc.";
        private const string NotSpecifiedLabel = "Not Specified";

        /// <summary>
        /// Each event below is raised after the matching property or model has already been
        /// updated, so handlers can read the new values.
        /// </summary>
        public event EventHandler FactorUpdated;
        public event EventHandler OperationTypeUpdated;
        public event EventHandler StartConcentrationsUpdated;
        public event EventHandler ConcentrationsChanged;
        public event EventHandler IsSequenceChanged;
        public event EventHandler UnitsChanged;

        /// <summary>
        /// Restarted with the equal-units text on each keystroke. Its Elapsed handler receives that
        /// text and applies it to every row.
        /// </summary>
        private readonly DelayOperationEngine _baseMassEqualConcentrationsOperation = new DelayOperationEngine(400d);

        /// <summary>
        /// Start concentrations as last supplied, by the StartConcentrations property or by
        /// SetAnalyteConcentrations. The array can be shorter or longer than the row list.
        /// </summary>
        private double[] _finalStartConcentrations = new double[0];
        /// <summary>
        /// Units as last supplied through the Units property, before they are fitted to the row
        /// count.
        /// </summary>
        private string[] _finalUnits = new string[0];
        /// <summary>
        /// One label per container name. Its count sets the number of analyte rows in the plex grid
        /// and the length that the start values and units are fitted to.
        /// </summary>
        private IList<ColoredLabel> _rows = new List<ColoredLabel>();
        /// <summary>
        /// Start concentrations fitted to _rows.Count, padded with DefaultStartConcentration. The
        /// plex grid shows these values and the sequence is computed from them.
        /// </summary>
        private IList<double> _leftColumnValues = new List<double>();
        private IList<string> _leftColumnUnits = new List<string>();
        /// <summary>
        /// Maps each analyte row index to its series, one concentration per calibrator.
        /// GenerateAnalyteConcentrations stores arrays here, so elements can be replaced but the
        /// length is fixed.
        /// </summary>
        private readonly Dictionary<int, IList<double>> _analyteConcentrations = new Dictionary<int, IList<double>>();

        private GridControl _plexGrid;
        private GridControl _concentrationGrid;
        private readonly SeriesGridEventsProcessor _plexGridEventsProcessor;
        private readonly SeriesGridEventsProcessor _concentrationGridEventsProcessor;
        /// <summary>
        /// Analyte row whose series the concentration grid shows. It starts at 0 and is changed
        /// only by OnSelectedRowChanged.
        /// </summary>
        private int _selectedRowIndex;
        private Grid _concentrationOptionsGrid;
        private Grid _plexOptionsGrid;
        private Button _pasteConcentrationsButton;
        private Button _pasteStartConcsButton;
        private Button _pasteUnitsButton;
        private DoubleTextBox _factorTextBox;
        private ToggleButton _multiplicationButton;
        private ToggleButton _divisionButton;
        private ToggleButton _equalUnitsButton;
        private TextBox _equalUnitsTextBox;
        private ScrollViewer _plexScrollViewer;
        private ScrollViewer _concentrationScrollViewer;
        private Panel _operationsOptionsPanel;
        /// <summary>
        /// Set while AutoCheckEqualUnits writes IsEqualUnits, so the property callback does not
        /// copy the first unit over every row.
        /// </summary>
        private bool _preventUpdate;
        /// <summary>
        /// Set while the Factor callback writes the text box, so OnFactorChanged does not write
        /// Factor back.
        /// </summary>
        private bool _factorLocked;
        /// <summary>
        /// Set while the OperationType callback checks a toggle, so the Checked handlers do not set
        /// OperationType again.
        /// </summary>
        private bool _uiLocked;
        /// <summary>
        /// Set during SetAnalyteConcentrations so that the ConcentrationsChanged event is not
        /// raised for values a caller supplied.
        /// </summary>
        private bool _modelLocked;
        /// <summary>
        /// Set while UpdateBaseUnit writes the equal-units text box, so that write does not restart
        /// the delayed unit update.
        /// </summary>
        private bool _preventEqualUnitsEventTrigger;
        /// <summary>
        /// Calibrator labels such as "S1", "S2", one per row of the concentration grid. Its count
        /// sets the length of every generated series.
        /// </summary>
        private IList<ColoredLabel> _analyteConcentrationsModel = new List<ColoredLabel>();
        /// <summary>
        /// Cell models for the selected analyte's series, rebuilt by UpdateConcentrationsModel and
        /// read by the concentration grid's query and commit handlers.
        /// </summary>
        private IList<RightColumnModel> _concentrationsModel = new List<RightColumnModel>();

        #endregion

        #region Constructor

        static MultiplexConcentrationsEditor()
        {
            // Points the default style key at this type, so WPF applies the theme style and
            // template defined for MultiplexConcentrationsEditor.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiplexConcentrationsEditor), new FrameworkPropertyMetadata(typeof(MultiplexConcentrationsEditor)));
        }

        /// <summary>
        /// Wires both event processors to their handlers before any template exists. This lets
        /// OnApplyTemplate simply subscribe them to whatever grids it finds.
        /// </summary>
        public MultiplexConcentrationsEditor()
        {
            // The plex grid reports row selection and live text edits. Row selection drives
            // _selectedRowIndex, and live edits update values before they are committed.
            _plexGridEventsProcessor = new SeriesGridEventsProcessor();
            _plexGridEventsProcessor.SetSelectedRowChangedHandler(OnSelectedRowChanged);
            _plexGridEventsProcessor.SetCurrentCellTextChangedHandler(OnCurrentCellTextChangedCallback);
            _plexGridEventsProcessor.SetQueryCellInfoHandler(PlexGridOnQueryCellInfo);
            _plexGridEventsProcessor.SetCommitCellInfoHandler(PlexGridOnCommitCellInfo);
            _plexGridEventsProcessor.SetCellActivatedHandler(OnCellActivatedHandler);

            // The concentration grid needs only query, commit and activation handlers. Its
            // selection does not change which analyte is shown.
            _concentrationGridEventsProcessor = new SeriesGridEventsProcessor();
            _concentrationGridEventsProcessor.SetQueryCellInfoHandler(ConcentrationGridOnQueryCellInfo);
            _concentrationGridEventsProcessor.SetCommitCellInfoHandler(ConcentrationGridOnCommitCellInfo);
            _concentrationGridEventsProcessor.SetCellActivatedHandler(OnCellActivatedHandler);

            PlexCells = new Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>();
            ConcentrationCells = new Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>();
        }

        #endregion

        #region Dependency Properties

        public Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>> PlexCells
        {
            get { return (Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)GetValue(PlexCellsProperty); }
            set { SetValue(PlexCellsProperty, value); }
        }

        public Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>> ConcentrationCells
        {
            get { return (Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)GetValue(ConcentrationCellsProperty); }
            set { SetValue(ConcentrationCellsProperty, value); }
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            if (!(e.NewValue is Layout)) return;  // never allow it to be null at any time
            // Order matters: the labels fix the calibrator count, the series are regenerated at
            // that length, and the grid layouts are reset to the new counts last.
            control.UpdateAnalyteConcentrationsProperty();
            control.UpdateConcentrations();
            control.UpdateGridRows();
        }

        public Layout Layout
        {
            get { return (Layout)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        private static void OnContainerNamesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            // Rows are rebuilt first because the start values and units are then padded or
            // truncated to the new row count before the grids are resized.
            control.UpdateContainerNamesRows();
            control.UpdateFinalStartConcentrations();
            control.UpdateUnits();
            control.UpdateGridRows();
        }

        public IEnumerable<string> ContainerNames
        {
            get { return (IEnumerable<string>)GetValue(ContainerNamesProperty); }
            set { SetValue(ContainerNamesProperty, value); }
        }

        private static void OnStartConcentrationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;

            // A null value is stored as an empty array, so every later step pads all rows with
            // DefaultStartConcentration.
            control._finalStartConcentrations = control.StartConcentrations?.ToArray() ?? new double[0];

            // Fits the raw values to the rows and regenerates the series. UpdateModels then
            // repaints the plex grid before listeners are told.
            control.UpdateFinalStartConcentrations();
            control.UpdateModels();
            control.StartConcentrationsUpdated?.Invoke(control, EventArgs.Empty);
        }

        public IEnumerable<double> StartConcentrations
        {
            get { return (IEnumerable<double>)GetValue(StartConcentrationsProperty); }
            set { SetValue(StartConcentrationsProperty, value); }
        }

        /// <summary>
        /// Returns the row-fitted values actually shown. This can differ in length from
        /// StartConcentrations, which is stored as given.
        /// </summary>
        public IEnumerable<double> ActualStartConcentrations
        {
            get { return _leftColumnValues; }
        }

        private static void OnUnitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;

            // A null value becomes an empty array, so every row then gets an empty unit.
            control._finalUnits = control.Units?.ToArray() ?? new string[0];

            control.UpdateUnits();

            Logger.Write.Debug($"Units updated to: {(control._finalUnits != null && control._finalUnits.Any() ? control._finalUnits.Aggregate((u1, u2) => $"{u1},{u2}") : "N/A")}");

            // Runs after UpdateUnits so that the equal-units check, and the text box it fills from
            // the first unit, see the row-fitted units.
            control.AutoCheckEqualUnits();
            control.UpdateModels();
            control.UpdateConcentrationModels();

            control.OnUnitsChanged();
        }

        private void OnUnitsChanged()
        {
            UnitsChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<string> Units
        {
            get { return (IEnumerable<string>)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        public IEnumerable<string> ActualUnits
        {
            get { return _leftColumnUnits; }
        }

        /// <summary>
        /// Copies the new Factor into the text box under _factorLocked, then regenerates the series
        /// so the concentration grid reflects it.
        /// </summary>
        private static void OnFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            if (control._factorTextBox != null)
            {
                control._factorLocked = true;
                control._factorTextBox.Value = control.Factor;
                control._factorLocked = false;
            }
            control.UpdateConcentrations();
            control.FactorUpdated?.Invoke(control, EventArgs.Empty);
        }

        public double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        private static void OnOperationTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            // The lock stops the toggles' Checked handlers from setting OperationType again while
            // this callback checks the matching button.
            control._uiLocked = true;
            // ReSharper disable RedundantCheckBeforeAssignment
            if (control.OperationType == OperationType.Multiplication)
            {
                if (control._multiplicationButton != null)
                    control._multiplicationButton.IsChecked = true;
            }
            if (control.OperationType == OperationType.Division)
            {
                if (control._divisionButton != null)
                    control._divisionButton.IsChecked = true;
            }
            // ReSharper restore RedundantCheckBeforeAssignment
            control._uiLocked = false;

            // Regenerates with the new operation. In sequence mode, switching to Division flips
            // the exponent sign for every calibrator.
            control.UpdateConcentrations();
            control.OperationTypeUpdated?.Invoke(control, EventArgs.Empty);
        }

        public OperationType OperationType
        {
            get { return (OperationType)GetValue(OperationTypeProperty); }
            set { SetValue(OperationTypeProperty, value); }
        }

        private static void OnStandardTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            // Picks a different standard sample type, so the calibrator labels, the series length
            // and the grid row counts all follow, in that order.
            control.UpdateAnalyteConcentrationsProperty();
            control.UpdateConcentrations();
            control.UpdateGridRows();
        }

        public int StandardType
        {
            get { return (int)GetValue(StandardTypeProperty); }
            set { SetValue(StandardTypeProperty, value); }
        }

        public assayMatrixNumericalFormattingType FormattingType
        {
            get { return (assayMatrixNumericalFormattingType)GetValue(FormattingTypeProperty); }
            set { SetValue(FormattingTypeProperty, value); }
        }

        public int FormattingPrecision
        {
            get { return (int)GetValue(FormattingPrecisionProperty); }
            set { SetValue(FormattingPrecisionProperty, value); }
        }

        public double DefaultStartConcentration
        {
            get { return (double)GetValue(DefaultStartConcentrationProperty); }
            set { SetValue(DefaultStartConcentrationProperty, value); }
        }

        private static void OnIsSequencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiplexConcentrationsEditor)d).IsSequenceChangedHandler();
        }

        /// <summary>
        /// Turning sequence mode on recomputes every series from the start values and discards
        /// typed values. Turning it off keeps the existing series as editable values. Column widths
        /// are recomputed because the start column is hidden outside sequence mode.
        /// </summary>
        private void IsSequenceChangedHandler()
        {
            // Only sequence mode regenerates here. UpdateConcentrations below regenerates again in
            // that mode, and in the other mode it only refreshes the models.
            if (IsSequence)
                GenerateAnalyteConcentrations();
            UpdateModels();
            UpdateConcentrations();
            UpdatePlexColumnWidths();
            ConcentrationsChangedHandler();
            IsSequenceChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsSequence
        {
            get { return (bool)GetValue(IsSequenceProperty); }
            set { SetValue(IsSequenceProperty, value); }
        }

        private static void OnIsEqualUnitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            // Skipped while AutoCheckEqualUnits sets the flag, because in that case the units
            // already match. Otherwise, enabling equal units copies the first unit to every row.
            if (!control._preventUpdate)
                control.UpdateBaseUnit(false);
        }

        public bool IsEqualUnits
        {
            get { return (bool)GetValue(IsEqualUnitsProperty); }
            set { SetValue(IsEqualUnitsProperty, value); }
        }

        private static void IsReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MultiplexConcentrationsEditor)d;
            var isReadOnly = (bool)e.NewValue;
            // Re-registers both query handlers. The handlers read IsReadOnly when they build cell
            // models, and re-registering makes the grids pick up the new editability.
            control._concentrationGridEventsProcessor?.SetQueryCellInfoHandler(control.ConcentrationGridOnQueryCellInfo);
            control._plexGridEventsProcessor?.SetQueryCellInfoHandler(control.PlexGridOnQueryCellInfo);
            // The option panels and paste buttons are hidden rather than disabled when the control
            // is read-only.
            var visibility =  isReadOnly ? Visibility.Collapsed : Visibility.Visible;
            if (control._plexOptionsGrid != null)
                control._plexOptionsGrid.Visibility = visibility;
            if (control._concentrationOptionsGrid != null)
                control._concentrationOptionsGrid.Visibility = visibility;
            if (control._operationsOptionsPanel != null)
                control._operationsOptionsPanel.Visibility = visibility;
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// Can run more than once when the template changes. Each part therefore detaches handlers
        /// from the previous instance before the new one is fetched.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            #region Part1
            // The processor is unsubscribed from any earlier grid before it subscribes to the new
            // one, so events from a discarded template are not handled.
            _plexGridEventsProcessor.Unsubscribe();
            _plexGrid = GetTemplateChild("PlexGrid") as GridControl;
            if (_plexGrid != null)
            {
                _plexGridEventsProcessor.Subscribe(_plexGrid);
                _plexGridEventsProcessor.RequestQueryCellInfo(); // applies info on grid opened
            }

            _concentrationGridEventsProcessor.Unsubscribe();
            _concentrationGrid = GetTemplateChild("ConcentrationsGrid") as GridControl;
            if (_concentrationGrid != null)
            {
                _concentrationGridEventsProcessor.Subscribe(_concentrationGrid);
                _concentrationGridEventsProcessor.RequestQueryCellInfo(); // applies info on grid opened
            }
            #endregion

            // The same pattern repeats for each part: detach from the old instance, fetch by name,
            // then attach if the part is present.
            if (_pasteStartConcsButton != null)
                _pasteStartConcsButton.Click -= OnPasteStartConcsButtonClick;
            _pasteStartConcsButton = GetTemplateChild("PasteStartConcsButton") as Button;
            if (_pasteStartConcsButton != null)
                _pasteStartConcsButton.Click += OnPasteStartConcsButtonClick;
            if (_pasteUnitsButton != null)
                _pasteUnitsButton.Click -= OnPasteUnitsButtonClick;
            _pasteUnitsButton = GetTemplateChild("PasteUnitsButton") as Button;
            if (_pasteUnitsButton != null)
                _pasteUnitsButton.Click += OnPasteUnitsButtonClick;
            if (_pasteConcentrationsButton != null)
                _pasteConcentrationsButton.Click -= OnPasteConcentrationsButtonClick;
            _pasteConcentrationsButton = GetTemplateChild("PasteConcentrationsButton") as Button;
            if (_pasteConcentrationsButton != null)
                _pasteConcentrationsButton.Click += OnPasteConcentrationsButtonClick;
            if (_factorTextBox != null)
                _factorTextBox.ValueChanged -= OnFactorChanged;
            _factorTextBox = GetTemplateChild("FactorTextBox") as DoubleTextBox;
            if (_factorTextBox != null)
            {
                // The value is set before ValueChanged is attached, so the initial sync does not
                // call OnFactorChanged and write Factor back.
                _factorTextBox.Value = Factor;
                _factorTextBox.ValueChanged += OnFactorChanged;
            }
            // ReSharper disable RedundantCheckBeforeAssignment
            if (_multiplicationButton != null)
                _multiplicationButton.Checked -= OnMultiplicationToggleButtonChecked;
            _multiplicationButton = GetTemplateChild("MultiplicationToggleButton") as ToggleButton;
            if (_multiplicationButton != null)
            {
                // IsChecked is set before Checked is attached, so reflecting the current
                // OperationType does not run the toggle handler.
                _multiplicationButton.IsChecked = OperationType == OperationType.Multiplication;
                _multiplicationButton.Checked += OnMultiplicationToggleButtonChecked;
            }
            if (_divisionButton != null)
                _divisionButton.Checked -= OnDivisionToggleButtonChecked;
            _divisionButton = GetTemplateChild("DivisionToggleButton") as ToggleButton;
            if (_divisionButton != null)
            {
                _divisionButton.IsChecked = OperationType == OperationType.Division;
                _divisionButton.Checked += OnDivisionToggleButtonChecked;
            }
            if (_equalUnitsButton != null)
            {
                _equalUnitsButton.Checked -= EqualUnitsToggleButtonOnCheckedChanged;
                _equalUnitsButton.Unchecked -= EqualUnitsToggleButtonOnCheckedChanged;
            }
            _equalUnitsButton = GetTemplateChild("EqualUnitsToggleButton") as ToggleButton;
            if (_equalUnitsButton != null)
            {
                // Set before the handlers are attached, so restoring the state does not trigger
                // UpdateBaseUnit.
                _equalUnitsButton.IsChecked = IsEqualUnits;
                _equalUnitsButton.Checked += EqualUnitsToggleButtonOnCheckedChanged;
                _equalUnitsButton.Unchecked += EqualUnitsToggleButtonOnCheckedChanged;
            }
            // ReSharper restore RedundantCheckBeforeAssignment
            if (_equalUnitsTextBox != null)
                _equalUnitsTextBox.TextChanged -= OnEqualUnitsTextChanged;
            _equalUnitsTextBox = GetTemplateChild("EqualUnitsTextBox") as TextBox;
            if (_equalUnitsTextBox != null)
            {
                // The text box is filled from the first raw unit only when equal units is already
                // on. TextChanged is attached afterwards, so this fill does not start the delayed
                // update.
                if (IsEqualUnits)
                    _equalUnitsTextBox.Text = _finalUnits?.FirstOrDefault() ?? "";
                _equalUnitsTextBox.TextChanged += OnEqualUnitsTextChanged;

            }
            // The delayed-operation callback that applies the typed equal-units value to all rows.
            _baseMassEqualConcentrationsOperation.Elapsed += BaseMassEqualConcentrations;

            // needed for long rows
            _plexScrollViewer = GetTemplateChild("PlexGridScrollViewer") as ScrollViewer;
            // Both scroll viewers get bottom margins in UpdateButtonsDisplayState so the paste
            // buttons below the grids have room.
            _concentrationScrollViewer = GetTemplateChild("ConcentrationsGridScrollViewer") as ScrollViewer;

            // The initial visibility of the option panels follows IsReadOnly, matching what
            // IsReadOnlyChangedCallback does on later changes.
            _plexOptionsGrid = GetTemplateChild("PlexOptionsPanel") as Grid;
            if (_plexOptionsGrid != null)
                _plexOptionsGrid.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            _concentrationOptionsGrid = GetTemplateChild("ConcentrationsOptionsPanel") as Grid;
            if (_concentrationOptionsGrid != null)
                _concentrationOptionsGrid.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            _operationsOptionsPanel = GetTemplateChild("OperationsPanel") as Panel;
            if (_operationsOptionsPanel != null)
                _operationsOptionsPanel.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;

            // Sizes the grids to the current data and places the buttons now that the parts exist.
            // Property callbacks that ran before the template skipped the missing grids.
            UpdateGridRows();
            UpdateButtonsDisplayState();
        }

        /// <summary>
        /// Receives the text passed to Restart on the last keystroke.
        /// </summary>
        private void BaseMassEqualConcentrations(object obj)
        {
            var unitsText = obj as string;
            // Dispatcher.Invoke runs the unit update on the control's UI thread, whichever thread
            // raises Elapsed, because it touches dependency properties and grids.
            Dispatcher.Invoke(new Action(() => UpdateUnitsToMatchBaseValue(unitsText)));
        }

        /// <summary>
        /// Each keystroke restarts the delay with the current text. The units are therefore
        /// rewritten once typing pauses, not on every character.
        /// </summary>
        private void OnEqualUnitsTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_preventEqualUnitsEventTrigger)
                _baseMassEqualConcentrationsOperation.Restart(_equalUnitsTextBox.Text);
        }

        private void EqualUnitsToggleButtonOnCheckedChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            UpdateBaseUnit(false);
        }

        /// <summary>
        /// When equal units is on, the first row's unit becomes the shared value. The text box is
        /// synced to it, and unless skipUnitsUpdate is set, every row receives it. Widths are
        /// recomputed in all cases because column 3 is hidden while equal units is on.
        /// </summary>
        private void UpdateBaseUnit(bool skipUnitsUpdate = false)
        {
            if (IsEqualUnits)
            {
                // An empty unit list gives an empty string, which is then copied to every row.
                var value = _leftColumnUnits.FirstOrDefault() ?? "";
                if (_equalUnitsTextBox != null)
                {
                    if (!string.Equals(_equalUnitsTextBox.Text, value))
                    {
                        // The guard keeps this programmatic write from restarting the delayed
                        // update in OnEqualUnitsTextChanged.
                        _preventEqualUnitsEventTrigger = true;
                        _equalUnitsTextBox.Text = value;
                        _preventEqualUnitsEventTrigger = false;
                    }
                }
                // AutoCheckEqualUnits passes true here because the units already match and
                // rewriting them would re-enter the Units callback.
                if (!skipUnitsUpdate)
                    UpdateUnitsToMatchBaseValue(value);
            }
            UpdatePlexColumnWidths();
        }

        /// <summary>
        /// Replaces every row's unit with one value. For example, three rows and "mg" give
        /// ["mg","mg","mg"]. The new array is pushed through UnitsProperty, which reruns the Units
        /// callback, and then both grids are repainted and resized.
        /// </summary>
        private void UpdateUnitsToMatchBaseValue(string value)
        {
            _leftColumnUnits = Enumerable.Repeat(value, _rows.Count).ToArray();
            // SetCurrentValue changes the value without replacing any binding on Units.
            SetCurrentValue(UnitsProperty, _leftColumnUnits);
            OnUnitsChanged();
            UpdateModels();
            UpdateConcentrationModels();
            UpdatePlexColumnWidths();
            UpdateConcentrationColumnWidths();
        }

        /// <summary>
        /// Resets the plex grid to three columns and the concentration grid to two, with row counts
        /// taken from the analyte and calibrator lists. The selected series is then rebuilt, both
        /// grids repainted and both resized.
        /// </summary>
        private void UpdateGridRows()
        {
            if (_plexGrid != null)
                GridControlExtensions.ResetGridLayout(_plexGrid, _rows.Count, 3);
            if (_concentrationGrid != null)
                GridControlExtensions.ResetGridLayout(_concentrationGrid, _analyteConcentrationsModel.Count, 2);
            UpdateConcentrationsModel();
            _plexGridEventsProcessor.RequestQueryCellInfo(); // applies info on grid opened
            _concentrationGridEventsProcessor.RequestQueryCellInfo();
            UpdatePlexColumnWidths();
            UpdateConcentrationColumnWidths();
        }

        /// <summary>
        /// Measures both grids with the full constraint before the base layout runs.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _plexGrid?.Measure(constraint);
            _concentrationGrid?.Measure(constraint);

            return base.MeasureOverride(constraint);
        }

        #endregion

        #region External Methods

        public void FocusFirstCell()
        {
            if (_plexGrid != null)
                GridControlExtensions.FocusEditorCell(_plexGrid);
        }

        /// <summary>
        /// Stores a copy of the series for one analyte and makes its first value that analyte's
        /// start concentration. The list must contain at least one value, because element 0 is
        /// read. The start array grows with NaN padding when analyteId is past its end.
        /// </summary>
        public void SetAnalyteConcentrations(int analyteId, IList<double> concentrations)
        {
            if (concentrations == null) throw new ArgumentNullException("concentrations");
            // While locked, refreshing the grid does not raise ConcentrationsChanged for values
            // supplied by the caller.
            _modelLocked = true;
            _analyteConcentrations[analyteId] = concentrations.ToList();
            // Example: a length-2 array with analyteId 4 becomes length 5, with NaN at indices 2
            // and 3.
            _finalStartConcentrations = EnsureArrayLength(_finalStartConcentrations, Math.Max(analyteId + 1, _finalStartConcentrations.Length), double.NaN);
            // Only the raw array changes here. The row-fitted values shown in the plex grid are
            // refreshed the next time UpdateFinalStartConcentrations runs.
            _finalStartConcentrations[analyteId] = _analyteConcentrations[analyteId][0];
            if (!IsSequence && analyteId == _selectedRowIndex)
                UpdateConcentrations();
            _modelLocked = false;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, or null when that analyte has no series.
        /// </summary>
        public IList<double> GetAnalyteConcentrations(int analyteId)
        {
            return !_analyteConcentrations.ContainsKey(analyteId) ? null : _analyteConcentrations[analyteId];
        }

        #endregion

        #region Grid Events

        /// <summary>
        /// Row 1 holds the headers, so grid row 2 maps to analyte 0. Column 2 is the start
        /// concentration and column 3 is the unit.
        /// </summary>
        private void PlexGridOnCommitCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            var analyteIndex = rowColumnIndex.RowIndex - 2;
            if (rowColumnIndex.ColumnIndex == 2)
            {
                double value;
                if (double.TryParse(gridStyleInfo.CellValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                {
                    // Compares against the last supplied value, padded with
                    // DefaultStartConcentration for rows beyond the raw array, rather than against
                    // the live-edited value.
                    var originalValue = EnsureArrayLength(_finalStartConcentrations, _rows.Count, DefaultStartConcentration)[analyteIndex];
                    if (ValuesEqualWhenFormatted(originalValue, value)) // don't update grid if value hasn't changed
                        return;
                    // The value is stored in the row-fitted array, published through
                    // StartConcentrations without breaking bindings, and the series are
                    // regenerated.
                    _leftColumnValues[analyteIndex] = value;
                    SetCurrentValue(StartConcentrationsProperty, _leftColumnValues);
                    UpdateConcentrations();
                }
                else
                    gridStyleInfo.CellValue = _leftColumnValues[analyteIndex];
            }
            // Unit text is accepted as typed, with no parsing, and published through
            // UnitsProperty.
            if (rowColumnIndex.ColumnIndex == 3)
            {
                _leftColumnUnits[analyteIndex] = gridStyleInfo.CellValue.ToString();
                SetCurrentValue(UnitsProperty, _leftColumnUnits);
            }
            UpdatePlexColumnWidths();
        }

        /// <summary>
        /// Builds each plex cell on demand. Row 1 and columns 1–3 are headers, and data rows map to
        /// analyte index RowIndex − 2. Out-of-range indexes return early so a grid sized ahead of
        /// the data stays blank.
        /// </summary>
        private void PlexGridOnQueryCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // Row 0 and column 0 are not styled.
            if (rowColumnIndex.RowIndex < 1 || rowColumnIndex.ColumnIndex < 1)
                return;
            
            if (rowColumnIndex.RowIndex == 1)
            {
                // Column Headers
                if (rowColumnIndex.ColumnIndex == 1)
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Analyte");
                if (rowColumnIndex.ColumnIndex == 2)
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Start Conc.");
                if (rowColumnIndex.ColumnIndex == 3)
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Units");
            }
            else
            {
                // Row headers
                var analyteIndex = rowColumnIndex.RowIndex - 2;
                // Column 1 shows the container label, and is marked as a header.
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    if (_rows.Count <= analyteIndex)
                        return;
                    GridControlExtensions.ApplyLeftColumnStyle(gridStyleInfo, true, _rows[analyteIndex]);
                }
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    if (_leftColumnValues.Count <= analyteIndex)
                        return;
                    // NaN becomes a red "Not Specified". The start column is editable only in
                    // sequence mode, because otherwise the series is edited directly.
                    var display = ConvertNanToReadableNotSpecifedTag(_leftColumnValues[analyteIndex]);
                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, new RightColumnModel
                        {
                            IsNumeric = true,
                            IsReadonly = !IsSequence || IsReadOnly,
                            Value = display.Key,
                            Foreground = display.Value
                        });
                }
                if (rowColumnIndex.ColumnIndex == 3)
                {
                    if (_leftColumnUnits.Count <= analyteIndex)
                        return;

                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, new RightColumnModel
                    {
                        IsNumeric = false,
                        IsReadonly = IsReadOnly,
                        Value = _leftColumnUnits[analyteIndex],
                        Foreground = Brushes.Black
                    });
                }
            }

            // Records the styled cell in PlexCells for each cell that reaches this line.
            GridControlExtensions.CollectCellTuples(PlexCells, gridStyleInfo, rowColumnIndex);
        }

        /// <summary>
        /// Commits an edited calibrator value into the selected analyte's series, which is an
        /// element replacement in its fixed-length array. Values that parse but format the same as
        /// before are ignored.
        /// </summary>
        private void ConcentrationGridOnCommitCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // A negative selection means no analyte is shown, so there is no series to write into.
            if (_selectedRowIndex < 0)
                return;

            double value;
            var analyteIndex = rowColumnIndex.RowIndex - 2;
            // Parsing uses the current culture, so in a comma-decimal culture "1,5" is read as
            // 1.5.
            if (double.TryParse(gridStyleInfo.CellValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                var calibrators = _analyteConcentrations[_selectedRowIndex];
                var concTemp = calibrators[analyteIndex];
                if (ValuesEqualWhenFormatted(concTemp, value)) // don't update grid if value hasn't changed
                    return;

                // The element is replaced in place, so the list returned earlier by
                // GetAnalyteConcentrations sees the change.
                calibrators[analyteIndex] = value;
                UpdateConcentrationsModel();
            }
            else
                gridStyleInfo.CellValue = _concentrationsModel[analyteIndex];

            // Raised for both accepted and rejected input, unless a caller has locked the model.
            ConcentrationsChangedHandler();
            UpdatePlexColumnWidths();
        }

        /// <summary>
        /// Builds the concentration grid cells. Column 1 holds the calibrator labels and column 2
        /// holds the selected analyte's values. The value header names the analyte and, if one is
        /// set, its unit.
        /// </summary>
        private void ConcentrationGridOnQueryCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            if (rowColumnIndex.RowIndex < 1 || rowColumnIndex.ColumnIndex < 1)
                return;

            if (rowColumnIndex.RowIndex == 1)
            {
                // Column Headers
                if (rowColumnIndex.ColumnIndex == 1)
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Calibrator");
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    var analyteModel = _rows.ElementAtOrDefault(_selectedRowIndex);
                    var analyteName = analyteModel != null ? analyteModel.Text : null;
                    var unitName = _leftColumnUnits.ElementAtOrDefault(_selectedRowIndex);
                    // For example, analyte "IL6" with unit "pg/mL" gives "IL6 Conc. (pg/mL)".
                    // Without an analyte name the header is just "Conc.", and a missing unit omits
                    // the brackets.
                    var plexHeader = !string.IsNullOrEmpty(analyteName) ? string.Format("{0} {1}{2}", analyteName, PlexGridRightColumnHeader, string.IsNullOrEmpty(unitName) ? "" : $" ({unitName})") : PlexGridRightColumnHeader;
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, plexHeader);
                }
            }
            else
            {
                // Row headers
                var analyteIndex = rowColumnIndex.RowIndex - 2;
                // Calibrator labels carry the sample type colour and an icon, which
                // CellTextMeasurer sizes with extra width.
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    GridControlExtensions.ApplyLeftColumnStyle(gridStyleInfo, true, _analyteConcentrationsModel[analyteIndex]);
                }
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    if (_concentrationsModel.Count <= analyteIndex)
                        return;
                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, _concentrationsModel[analyteIndex]);
                }
            }

            GridControlExtensions.CollectCellTuples(ConcentrationCells, gridStyleInfo, rowColumnIndex);
        }

        /// <summary>
        /// Handles keystrokes in the plex grid before commit, so the concentration grid updates
        /// while the user types. Text that does not yet parse, such as "1e", is ignored until it
        /// does.
        /// </summary>
        private void OnCurrentCellTextChangedCallback(RowColumnIndex rowColumnIndex, string text)
        {
            var analyteIndex = rowColumnIndex.RowIndex - 2;
            
            // The comparison uses the live value, so repeated keystrokes that format the same skip
            // regeneration.
            if (rowColumnIndex.ColumnIndex == 2)
            {
                double tempDub;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out tempDub))
                {
                    var originalValue = _leftColumnValues[analyteIndex];
                    if (ValuesEqualWhenFormatted(originalValue, tempDub)) // don't update grid if value hasn't changed
                        return;
                    _leftColumnValues[analyteIndex] = tempDub;
                    UpdateConcentrations();
                }
            }
            else if (rowColumnIndex.ColumnIndex == 3)
            {
                // Each keystroke stores the unit and refreshes the concentration grid, whose
                // header includes the selected analyte's unit.
                _leftColumnUnits[analyteIndex] = text;
                UpdateConcentrationsModel();
            }
            UpdateConcentrationColumnWidths();
        }

        /// <summary>
        /// When a cell shows the "Not Specified" placeholder, its whole text is selected so that
        /// typing replaces it.
        /// </summary>
        private void OnCellActivatedHandler(GridControl grid)
        {
            var textBox = GridControlExtensions.GetCellEditorControl(grid);
            if (textBox == null)
                return;

            // select all value
            if (string.Equals(textBox.Text, NotSpecifiedLabel, StringComparison.OrdinalIgnoreCase))
                textBox.SelectAll();
        }

        /// <summary>
        /// The single place ConcentrationsChanged is raised. SetAnalyteConcentrations suppresses it
        /// while _modelLocked is set.
        /// </summary>
        private void ConcentrationsChangedHandler()
        {
            if (!_modelLocked)
                ConcentrationsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Treats two numbers as equal when the current formatting type and precision produce the
        /// same text for both. An edit that does not change the displayed value therefore triggers
        /// no update.
        /// </summary>
        private bool ValuesEqualWhenFormatted(double originalValue, double newValue)
        {
            // Precision is narrowed to byte, so FormattingPrecision is expected to stay within
            // 0–255.
            var formatting = new assayMatrixNumericalFormatting { Type = FormattingType, Precision = (byte)FormattingPrecision };
            return string.Equals(FormatValue(originalValue, formatting), FormatValue(newValue, formatting));
        }

        /// <summary>
        /// DecimalPlaces formatting is used only for that type. Any other type uses significant
        /// figures.
        /// </summary>
        private static string FormatValue(double value, assayMatrixNumericalFormatting formatting)
        {
            if (formatting.Type == assayMatrixNumericalFormattingType.DecimalPlaces)
                return NumericalFormatting.DecimalPlaces(value, formatting.Precision, null);
            return NumericalFormatting.SignificantFigures(value, formatting.Precision, null);
        }

        #endregion

        #region Private Methods

        #region Event handlers from Part 1

        /// <summary>
        /// Switches the concentration grid to the newly selected analyte. The inequality check
        /// stops the grid movement below from re-entering this handler with the same row.
        /// </summary>
        private void OnSelectedRowChanged(int selectedRowIndex)
        {
            if (_selectedRowIndex != selectedRowIndex) // protect against stack overflow
            {
                _selectedRowIndex = selectedRowIndex;
                UpdateConcentrations();

                var cc = _concentrationGrid.CurrentCell;
                // Moves the concentration grid's current cell to a neighbouring column and back to
                // the same cell. A cell in column 0 or 1 steps right; any other steps left.
                var offset = cc.ColumnIndex < 2 ? 1 : -1;
                cc.MoveTo(cc.RowIndex, cc.ColumnIndex + offset);
                cc.MoveTo(cc.RowIndex, cc.ColumnIndex - offset);
                UpdateConcentrationColumnWidths();
            }
        }

        #endregion
        
        /// <summary>
        /// Builds one white label without an icon per container name. A null list leaves the
        /// existing rows untouched.
        /// </summary>
        private void UpdateContainerNamesRows()
        {
            if (ContainerNames == null)
                return;

            _rows = ContainerNames.Select(c => new ColoredLabel()
            {
                HasIcon = false,
                Text = c,
                Color = Brushes.White
            }).ToArray();
            
            GridControlExtensions.FillLeftColumnCells(_plexGrid, _rows, true, false);
            _plexGridEventsProcessor.RequestQueryCellInfo();
        }

        // concentrations from layout
        private void UpdateAnalyteConcentrationsProperty()
        {
            // Starts empty, so a layout with no matching sample type leaves the concentration grid
            // with zero calibrator rows.
            var analyteConcetrationsModels = new ColoredLabel[0];
            var layout = Layout;
            // StandardType 0 or 1 picks the first sample type whose inherent type is Standard.
            // Larger values pick the sample type with that Id.
            var sampleType = layout?.SampleTypes.FirstOrDefault(s => StandardType <= 1
                ? NormeRex.Data.Layout.LayoutDetailsExtensions.GetSampleTypeInherentTypeOrDefault(s) == InherentType.Standard
                : s.Id == StandardType);
            if (sampleType != null)
            {
                // A colour string that BrushConverter cannot read falls back to white.
                var containerBrush = new BrushConverter().IsValid(sampleType.Colour) ? (Brush)new BrushConverter().ConvertFrom(sampleType.Colour) : Brushes.White;
                // Creates one label per sample group, numbered from 1. For example, a sample type
                // named "S" with 3 groups gives "S1", "S2", "S3".
                analyteConcetrationsModels = Enumerable.Range(1, NormeRex.Data.Layout.LayoutDetailsExtensions.GetTotalSampleGroupCount(Layout, sampleType, true)).Select(m => new ColoredLabel()
                {
                    Text = $"{sampleType.Name}{m}",
                    Color = containerBrush,
                    HasIcon = true
                }).ToArray();
            }
            // The new count fixes the length of every series generated next.
            _analyteConcentrationsModel = analyteConcetrationsModels;

            GenerateAnalyteConcentrations();
            ConcentrationsChangedHandler();
        }

        private void UpdateModels()
        {
            _plexGridEventsProcessor.RequestQueryCellInfo();
        }

        private void UpdateConcentrationModels()
        {
            _concentrationGridEventsProcessor.RequestQueryCellInfo();
        }

        /// <summary>
        /// Turns equal units on when every supplied unit is the same, and off otherwise. For
        /// example, ["mg","mg"] turns it on, while ["mg","g"] or an empty list turns it off. The
        /// property is written under _preventUpdate so its callback does not rewrite the units.
        /// </summary>
        private void AutoCheckEqualUnits()
        {
            if (_finalUnits.Any())
            {
                if (_finalUnits.GroupBy(c => c).Count() == 1) // if all elements match then automatically check the equal units option
                {
                    if (!IsEqualUnits)
                    {
                        _preventUpdate = true;
                        SetCurrentValue(IsEqualUnitsProperty, true);
                        _preventUpdate = false;
                    }
                    // Syncs the text box and widths only; the units already match, so they are not
                    // rewritten.
                    UpdateBaseUnit(true);
                    return;
                }
            }
            // Mixed or absent units always clear the flag, again without letting the callback run.
            _preventUpdate = true;
            SetCurrentValue(IsEqualUnitsProperty, false);
            _preventUpdate = false;
        }

        /// <summary>
        /// Regenerates only in sequence mode, so values typed in the other mode survive changes to
        /// Factor or OperationType. It then refreshes the selected series and notifies listeners.
        /// </summary>
        private void UpdateConcentrations()
        {
            if (IsSequence)
                GenerateAnalyteConcentrations();

            UpdateConcentrationsModel();
            ConcentrationsChangedHandler();
        }

        private void UpdateConcentrationsModel()
        {
            // Nothing is rebuilt when no series exists for the selected index, which happens
            // before any rows or calibrators exist.
            if (_selectedRowIndex < 0 || _analyteConcentrations.Count <= _selectedRowIndex)
                return;

            // Converts each value to a display pair, where NaN becomes red "Not Specified", and
            // then to a cell model that is read-only in sequence mode.
            _concentrationsModel = _analyteConcentrations[_selectedRowIndex]
                .Select(ConvertNanToReadableNotSpecifedTag)
                .Select(CreatePlaceholderRightColumnModel)
                .ToList();
            UpdateConcentrationModels();
        }

        /// <summary>
        /// Rebuilds every analyte's series at the current calibrator count. In sequence mode the
        /// values are computed from the start values; in the other mode existing values are kept
        /// where present.
        /// </summary>
        private void GenerateAnalyteConcentrations()
        {
            // The resolver is chosen once per call, so every analyte in a pass uses the same mode.
            var resolver = !IsSequence ? new Func<int, int, double>(GetResultConcentrationFromUI) : GetResultConcentration;
            for (var analyteIndex = 0; analyteIndex < _leftColumnValues.Count; analyteIndex++)
            {
                var index = analyteIndex;
                // ToArray finishes before the assignment, so GetResultConcentrationFromUI still
                // reads the previous series while the new one is built.
                _analyteConcentrations[index] = Enumerable.Range(0, _analyteConcentrationsModel.Count).Select(rowIndex => resolver(index, rowIndex)).ToArray();
            }
        }

        /// <summary>
        /// Returns a new array of the requested size, copying as many existing items as fit and
        /// filling the rest with defaultValue. For example, [1,2] to size 4 gives [1,2,d,d], and
        /// [1,2,3] to size 2 gives [1,2]. A null input is treated as empty.
        /// </summary>
        private static T[] EnsureArrayLength<T>(T[] existingArray, int requiredSize, T defaultValue)
        { 
            var copiedArray = existingArray ?? new T[] {};
            var finalArray = new T[requiredSize];
            if (requiredSize <= copiedArray.Length)
                Array.Copy(copiedArray, 0, finalArray, 0, requiredSize);
            else
            { 
                Array.Copy(copiedArray, 0, finalArray, 0, copiedArray.Length);
                for (var i = copiedArray.Length; i < requiredSize; i++)
                    finalArray[i] = defaultValue;
            }
            return finalArray;
        }

        /// <summary>
        /// Fits the raw start values to the rows, padding with DefaultStartConcentration, and
        /// rebuilds the series from them.
        /// </summary>
        private void UpdateFinalStartConcentrations()
        {
            _leftColumnValues = EnsureArrayLength(_finalStartConcentrations, _rows.Count, DefaultStartConcentration);
            GenerateAnalyteConcentrations();
        }

        /// <summary>
        /// Replaces the start concentrations with one value per clipboard line.
        /// </summary>
        private void OnPasteStartConcsButtonClick(object sender, RoutedEventArgs e)
        {
            // An open edit is ended first so its commit runs before the pasted values replace the
            // array.
            if (_plexGrid?.CurrentCell.IsEditing ?? false)
                _plexGrid.CurrentCell.EndEdit();

            // allow users to paste in concentrations (so they don't have to type each one in manually)
            var content = Clipboard.GetText().Trim();
            // Splitting on both '\r' and '\n' with empty entries removed handles Windows and Unix
            // line endings alike.
            var rawConcentrations = content.Split(new[] {'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
            // Unparseable lines become DefaultStartConcentration. For example, "1.5\r\n2\r\nx"
            // gives [1.5, 2, NaN] with the default.
            var concentrations = rawConcentrations.Select(ParseDouble).ToArray();
            // Goes through the property callback, which fits the values to the row count. Extra
            // lines are therefore dropped and missing ones are padded.
            StartConcentrations = concentrations;
            UpdateConcentrations();
            UpdatePlexColumnWidths();
        }

        private void OnPasteUnitsButtonClick(object sender, RoutedEventArgs e)
        {
            if (_plexGrid?.CurrentCell.IsEditing ?? false)
                _plexGrid.CurrentCell.EndEdit();

            // allow users to paste in units (so they don't have to type each one in manually)
            var content = Clipboard.GetText().Trim();
            // Lines are kept as typed. The Units callback fits them to the row count and may
            // switch equal units on.
            var units = content.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            Units = units;
            UpdatePlexColumnWidths();
            UpdateConcentrationColumnWidths();
        }

        /// <summary>
        /// Pastes clipboard lines into the selected analyte's series. The button is shown only
        /// outside sequence mode, so UpdateConcentrations below keeps these values.
        /// </summary>
        private void OnPasteConcentrationsButtonClick(object sender, RoutedEventArgs e)
        {
            if (_plexGrid?.CurrentCell.IsEditing ?? false)
                _plexGrid.CurrentCell.EndEdit();

            // allow users to paste in concentrations (so they don't have to type each one in manually)
            var content = Clipboard.GetText().Trim();
            var rawConcentrations = content.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var concentrations = rawConcentrations.Select(ParseDouble).ToArray();

            IList<double> calibrators;
            // Nothing happens when the selected analyte has no series.
            if (!_analyteConcentrations.TryGetValue(_selectedRowIndex, out calibrators))
                return;
            // Only the overlap is copied. For example, 5 lines into 3 calibrators fills all 3,
            // while 2 lines into 3 calibrators leaves the third unchanged.
            for (var i = 0; i < Math.Min(calibrators.Count, concentrations.Length); i++)
                calibrators[i] = concentrations[i];

            UpdateConcentrations();
            UpdateConcentrationColumnWidths();
            ConcentrationsChangedHandler();
        }

        /// <summary>
        /// Parses with the current culture. Text that is not a number yields
        /// DefaultStartConcentration, which is NaN unless set.
        /// </summary>
        private double ParseDouble(string value)
        {
            double d;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                return d;
            return DefaultStartConcentration;
        }

        /// <summary>
        /// Only Checked is handled. The opposite toggle is unchecked by hand, so the two buttons
        /// act as a pair.
        /// </summary>
        private void OnDivisionToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            // Skipped while the OperationType callback is reflecting the property into the
            // buttons.
            if (_uiLocked) return;
            OperationType = OperationType.Division;
            if (_multiplicationButton != null)
                _multiplicationButton.IsChecked = false;
        }

        private void OnMultiplicationToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (_uiLocked) return;
            OperationType = OperationType.Multiplication;
            if (_divisionButton != null)
                _divisionButton.IsChecked = false;
        }

        /// <summary>
        /// Writes the typed factor into Factor unless the Factor callback is the one updating the
        /// box.
        /// </summary>
        private void OnFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (_factorLocked) return;
            Factor = (double)e.NewValue;
        }

        private void UpdateUnits()
        {
            // Missing units become empty strings. For example, 3 rows with ["mg"] give
            // ["mg","",""].
            _leftColumnUnits = EnsureArrayLength(_finalUnits, _rows.Count, "");
        }

        private void UpdateConcentrationColumnWidths()
        {
            AutoSizeGridColumns(_concentrationGrid, 0, new int[0]);
        }

        /// <summary>
        /// Excluded columns get zero width: column 2 outside sequence mode, where start values are
        /// not edited here, and column 3 when equal units is on, because the shared unit is in the
        /// text box. Button placement depends on these widths, so it is updated afterwards.
        /// </summary>
        private void UpdatePlexColumnWidths()
        {
            var excludedColumns = new List<int>();
            if (!IsSequence)
                excludedColumns.Add(2);
            if (IsEqualUnits)
                excludedColumns.Add(3);
            AutoSizeGridColumns(_plexGrid, _selectedRowIndex, excludedColumns.ToArray());
            UpdateButtonsDisplayState();
        }

        /// <summary>
        /// Shows the paste buttons that fit the mode and reserves space below the grids for them.
        /// </summary>
        private void UpdateButtonsDisplayState()
        {
            if (IsSequence)
            {
                if (_pasteStartConcsButton != null)
                {
                    _pasteStartConcsButton.Visibility = Visibility.Visible;
                    // The right margin equals the units column width.
                    _pasteStartConcsButton.Margin = new Thickness(0, 0, _plexGrid.ColumnWidths[3], 0);
                }
                if (_pasteConcentrationsButton != null)
                    _pasteConcentrationsButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (_pasteStartConcsButton != null)
                    _pasteStartConcsButton.Visibility = Visibility.Collapsed;
                if (_pasteConcentrationsButton != null)
                    _pasteConcentrationsButton.Visibility = Visibility.Visible;
            }

            if (_pasteUnitsButton != null)
                _pasteUnitsButton.Visibility = IsEqualUnits ? Visibility.Collapsed : Visibility.Visible;

            // Any present button serves as the height reference. A positive height gets 2 more, so
            // a 24-high button reserves 26.
            var campleButtonReference = _pasteStartConcsButton ?? _pasteUnitsButton ?? _pasteConcentrationsButton;
            var buttonHeight = campleButtonReference?.Height ?? 0;
            if (buttonHeight > 0)
                buttonHeight += 2;
            
            if (_plexScrollViewer != null)
            {
                // The plex grid needs no space only when both of its buttons are hidden, which
                // happens with equal units outside sequence mode.
                var sliderHeight = (IsEqualUnits && !IsSequence) ? 0 : buttonHeight;
                _plexScrollViewer.Margin = new Thickness(0, 0, 0, sliderHeight);
            }
            if (_concentrationScrollViewer != null)
            {
                // Space is reserved under the concentration grid only when the paste
                // concentrations button is shown.
                var sliderHeight = IsSequence ? 0 : buttonHeight;
                _concentrationScrollViewer.Margin = new Thickness(0, 0, 0, sliderHeight);
            }
        }

        /// <summary>
        /// Sets each column after the first to the widest measured text plus 12, or to 0 for
        /// excluded column indexes. Despite their names, the lambda's rowIndex is a column index
        /// and columnIndex anchors a window of rows.
        /// </summary>
        private static void AutoSizeGridColumns(GridControl grid, int columnIndex = 0, params int[] excludedRows)
        {
            if (grid == null)
                return;

            var textMeasurer = new CellTextMeasurer(grid);
            // Measures up to 20 rows starting 10 above the anchor, and never above row 1. For
            // example, an anchor of 15 in a 40-row grid measures rows 5 to 24.
            var widths = Enumerable.Range(1, grid.Model.ColumnCount - 1).Select(rowIndex => !excludedRows.Contains(rowIndex)
                ? Enumerable.Range(Math.Max(1, columnIndex - 10), Math.Min(20, grid.Model.RowCount - 1))
                    .Select(row => textMeasurer.MeasureTextWidth(grid.Model[row, rowIndex].CellValue))
                    .Max() + 12d
                : 0d).ToArray();
            GridControlExtensions.SetColumnWidths(grid, widths);
        }
        
        #endregion
        
        /// <summary>
        /// Computes one calibrator's value as original × Factor^rowIndex when multiplying and
        /// original × Factor^−rowIndex when dividing. For example, 100 with factor 2 gives 100,
        /// 200, 400 when multiplying and 100, 50, 25 when dividing. NaN start values stay NaN.
        /// </summary>
        private double GenerateConcentration(double originalValue, int rowIndex)
        {
            if (double.IsNaN(originalValue))
                return double.NaN;

            // Calibrator 0 always gets exponent 0, so it equals the start value for any nonzero
            // factor.
            var exponent = OperationType == OperationType.Multiplication ? rowIndex : -rowIndex;
            var newValue = originalValue * Math.Pow(Factor, exponent);
            return newValue;
        }

        private RightColumnModel CreatePlaceholderRightColumnModel(KeyValuePair<object, System.Windows.Media.Brush> d)
        {
            // Series cells are read-only in sequence mode because they are computed; this is the
            // inverse of the plex start column.
            return new RightColumnModel() { IsNumeric = true, IsReadonly = IsSequence || IsReadOnly, Value = d.Key, Foreground = d.Value };
        }

        // convert double value to right "cell" object for WPF grid
        private KeyValuePair<object, System.Windows.Media.Brush> ConvertNanToReadableNotSpecifedTag(double value)
        {
            // Pairs a value with its display brush, so NaN shows as red text.
            return !double.IsNaN(value) ? new KeyValuePair<object, System.Windows.Media.Brush>(value, Brushes.Black) : new KeyValuePair<object, System.Windows.Media.Brush>(NotSpecifiedLabel, Brushes.Red);
        }

        /// <summary>
        /// Used in sequence mode: the analyte's row-fitted start value scaled for the calibrator
        /// index.
        /// </summary>
        private double GetResultConcentration(int analyteIndex, int rowIndex)
        {
            return GenerateConcentration(_leftColumnValues[analyteIndex], rowIndex);
        }

        /// <summary>
        /// Used outside sequence mode: keeps the existing value for this calibrator, or falls back
        /// to the start value. For example, growing from 3 to 5 calibrators keeps the first 3
        /// values and sets calibrators 3 and 4 to the start value.
        /// </summary>
        private double GetResultConcentrationFromUI(int analyteIndex, int rowIndex)
        {
            
                if (_analyteConcentrations.ContainsKey(analyteIndex))
                {
                    var analyteConcentrations = _analyteConcentrations[analyteIndex];
                    if (analyteConcentrations.Count > rowIndex)
                    {
                        return analyteConcentrations[rowIndex];
                    }
                }

                return _leftColumnValues[analyteIndex];
        }

        /// <summary>
        /// Measures cell text with the grid's table font. The grid's cell values are passed in, and
        /// ColoredLabel values are measured by their text.
        /// </summary>
        private class CellTextMeasurer
        {
            private readonly GridFontInfo _fontInfo;
            private readonly Brush _brush;
            private readonly Typeface _typeFace;

            /// <summary>
            /// The typeface and brush are built once per measurer, so measuring many cells in one
            /// pass reuses them.
            /// </summary>
            public CellTextMeasurer(GridControl genericGrid)
            {
                _fontInfo = genericGrid.Model.TableStyle.Font;
                _brush = genericGrid.Model.TableStyle.Foreground.Clone();
                _typeFace = new Typeface(_fontInfo.FontFamily, _fontInfo.FontStyle,
                _fontInfo.FontWeight, _fontInfo.FontStretch);

            }

            public double MeasureTextWidth(object cellValue)
            {
                var p = cellValue as ColoredLabel;
                // reserve 20 extra for image next to text for analyte names (not needed for counts or concentrations)
                var extraWidth = p != null && p.HasIcon ? 20 : 0;
                // A ColoredLabel contributes its Text. Other values use ToString, and null
                // measures as an empty string.
                var text = p?.Text ?? cellValue?.ToString() ?? "";
                // The measured width uses the current culture and left-to-right flow at the table
                // font size.
                var d = new FormattedText(text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _typeFace, _fontInfo.FontSize, _brush);
                return d.Width + extraWidth;
            }
        }
    }
}
