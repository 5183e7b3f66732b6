using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using BuildInfo;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;
using NormeRex.Data;
using GridControlBase = Syncfusion.Windows.Controls.Grid.GridControlBase;

namespace NormeRex.Desktop.Controls
{
    using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;

    #region Main Grid

    /// <summary>
    /// An editing control for collection of analytes.
    /// </summary>
    [TemplatePart(Name = ConcentrationsGridTemplateName, Type = typeof (GridControl))]
    [TemplatePart(Name = PlexGridTemplateName, Type = typeof (GridControl))]
    [TemplatePart(Name = PlexOptionsPanelTemplateName, Type = typeof (Grid))]
    [TemplatePart(Name = ConcentrationsOptionsPanelTemplateName, Type = typeof (Grid))]
    [TemplatePart(Name = OperationsPanelTemplateName, Type = typeof (Panel))]
    [TemplatePart(Name = PasteStartConcsButtonTemplateName, Type = typeof (Button))]
    [TemplatePart(Name = PasteUnitsButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = PasteConcentrationsButtonTemplateName, Type = typeof(Button))]
    public class MultiplexConcentrationsEditor : Control
    {
        #region [Constants]

        /// <summary>
        /// Header of the calibrator grid's value column, used when no analyte name is available for
        /// the selected row.
        /// </summary>
        private const string PlexGridRightColumnHeader = "Conc.";
        /// <summary>
        /// Shown in red wherever a value is NaN. It is also matched case-insensitively when a cell
        /// editor activates, so the placeholder is selected whole and typing replaces it.
        /// </summary>
        private const string NotSpecifiedLabel = "Not Specified";

        #endregion

        #region [Private Vars]

        /// <summary>
        /// Debounces typing in the all-equal-units text box. Each TextChanged restarts it with the
        /// box's current text, and its Elapsed handler applies that text to every analyte. It is
        /// constructed with 400d.
        /// </summary>
        private readonly DelayOperationEngine m_fatorDelayed = new DelayOperationEngine(400d);
        /// <summary>
        /// One label per container name. Its count is the analyte count that every concrete list is
        /// resized to, and it sets the number of data rows in the plex grid.
        /// </summary>
        private IList<StatusLabel> m_analyteNames = new List<StatusLabel>();

        /// <summary>
        /// Connects the plex (analyte) grid to the handlers set in the constructor, and asks that
        /// grid to re-query its cells.
        /// </summary>
        private readonly SeriesGridEventsProcessor m_plexCellsProcessor;

        /// <summary>
        /// Raw start concentrations as set through StartConcentrations or SetAnalyteConcentrations.
        /// This array can be shorter or longer than the analyte count, so grid code reads
        /// m_concreteStartConcentrations instead.
        /// </summary>
        private double[] m_startConcentrations = new double[0];

        /// <summary>
        /// Raw units as set through Units. They are compared by TryConvertToAllEqualUnits to decide
        /// whether equal-units mode applies.
        /// </summary>
        private string[] m_units = new string[0];

        /// <summary>
        /// Connects the calibrator concentration grid to its query, commit and activation handlers.
        /// </summary>
        private readonly SeriesGridEventsProcessor m_concentrationCellsProcessor;

        /// <summary>
        /// Zero-based index of the analyte selected in the plex grid. It picks which entry of
        /// m_analyteConcentrations the calibrator grid shows and names in its header. It starts at
        /// 0.
        /// </summary>
        private int m_currentRow;

        /// <summary>
        /// Per-calibrator concentrations keyed by zero-based analyte index.
        /// ReCalculateAnalyteConcentrations rebuilds keys 0 to analyte count minus 1.
        /// SetAnalyteConcentrations can store any key, and the calibrator grid edits the lists in
        /// place.
        /// </summary>
        private readonly Dictionary<int, IList<double>> m_analyteConcentrations = new Dictionary<int, IList<double>>();

        /// <summary>
        /// One label per sample group of the chosen standard sample type. The count sets the
        /// calibrator grid's rows and the length of each analyte's concentration array.
        /// </summary>
        private IList<StatusLabel> m_calibratorNames = new List<StatusLabel>();

        /// <summary>
        /// Display models of the selected analyte's concentrations, one per calibrator.
        /// RefreshConcentrationsDisplay rebuilds them, and the calibrator grid's query handler
        /// reads them by row.
        /// </summary>
        private IList<RightColumnModel> m_concentrationColumn = new List<RightColumnModel>();

        /// <summary>
        /// Start concentrations resized to exactly the analyte count, with missing entries set to
        /// DefaultStartConcentration. The plex grid edits this list in place, and it is exposed as
        /// ActualStartConcentrations.
        /// </summary>
        private IList<double> m_concreteStartConcentrations = new List<double>();

        /// <summary>
        /// Units resized to exactly the analyte count, with missing entries set to an empty string.
        /// The list is replaced whole when one unit is applied to all analytes.
        /// </summary>
        private IList<string> m_concreteUnits = new List<string>();
        private EventHandler m_factorHandler;
        private EventHandler m_operationTypeHandler;
        private GridControl m_plexGrid;
        private ToggleButton m_divisionToggleButton;
        private EventHandler m_startConcentrationsHandler;
        private EventHandler m_concentrationHandler;
        private ToggleButton m_equalUnitsToggleButton;
        private EventHandler m_isSequenceHandler;
        private GridControl m_concentrationGrid;
        private Button m_pasteStartConcsButton;
        private Button m_pasteUnitsButton;
        private Button m_pasteConcentrationsButton;
        private DoubleTextBox m_factorTextBox;
        private ToggleButton m_multiplicationToggleButton;
        private Grid m_plexOptionsPanel;
        private Grid m_concentrationsOptionsPanel;
        private Panel m_operationsPanel;
        /// <summary>
        /// Set while OnFactorPropertyChanged writes the factor box, so OnFactorChanged does not
        /// write that value back into Factor.
        /// </summary>
        private bool m_updateInProgress;
        /// <summary>
        /// Set while the operation toggles are synced from OperationType, so their Checked handlers
        /// do not assign the property again.
        /// </summary>
        private bool m_updatingOperationType;
        /// <summary>
        /// Set while TryConvertToAllEqualUnits changes IsEqualUnits, so the property callback does
        /// not run SetAllEqualValues a second time.
        /// </summary>
        private bool m_updatingIsEqualUnits;
        /// <summary>
        /// Set while SetAllEqualValues writes the equal-units text box, so that write does not
        /// restart the debounce timer.
        /// </summary>
        private bool m_updatingAllEqualUnits = false;
        /// <summary>
        /// Set during SetAnalyteConcentrations, so that filling data does not raise
        /// ConcentrationsChanged.
        /// </summary>
        private bool m_fillingParams = false;
        private ScrollViewer m_plexGridScrollViewer;
        private ScrollViewer m_concentrationsGridScrollViewer;
        private EventHandler m_unitsHandler;
        private TextBox m_allEqualUnitsTextBox;

        #endregion

        /// <summary>
        /// Creates the editor and connects the grid event processors.
        /// </summary>
        public MultiplexConcentrationsEditor()
        {
            // In the plex grid, selection changes go to RefreshListener and text changes go to
            // live editing. Queries, commits and editor activation each have their own handler.
            m_plexCellsProcessor = new SeriesGridEventsProcessor();
            m_plexCellsProcessor.SetSelectedRowChangedHandler(RefreshListener);
            m_plexCellsProcessor.SetCurrentCellTextChangedHandler(SeriesGridEventsProcessor1PlexGrid_OnCurrentCellTextChanged);
            m_plexCellsProcessor.SetQueryCellInfoHandler(SeriesGridEventsProcessor1PlexGrid_OnQueryCellInfo);
            m_plexCellsProcessor.SetCommitCellInfoHandler(SeriesGridEventsProcessor1PlexGrid_OnCommitCellInfo);
            m_plexCellsProcessor.SetCellActivatedHandler(SeriesGridEventsProcessor1PlexGrid_OnCellActivated);

            // The concentration grid gets no row-change or text-changed handler, so its values
            // come back only on commit. It shares the plex grid's activation handler, which
            // selects the Not Specified placeholder.
            m_concentrationCellsProcessor = new SeriesGridEventsProcessor();
            m_concentrationCellsProcessor.SetQueryCellInfoHandler(SeriesGridEventsProcessor2ConcentrationGrid_OnQueryCellInfo);
            m_concentrationCellsProcessor.SetCommitCellInfoHandler(SeriesGridEventsProcessor2ConcentrationGrid_OnCommitCellInfo);
            m_concentrationCellsProcessor.SetCellActivatedHandler(SeriesGridEventsProcessor1PlexGrid_OnCellActivated);

            // Each instance gets its own dictionaries because the registered default is null. The
            // query handlers pass them to CollectCellText.
            PlexCells = new Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>();
            ConcentrationCells = new Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>();
        }

        #region [Dependency Properties]

        /// <summary>
        /// PlexCells Dependency Property
        /// </summary>
        public static readonly DependencyProperty PlexCellsProperty =
            DependencyProperty.Register(
                "PlexCells",
                typeof(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>),
                typeof(MultiplexConcentrationsEditor),
                new PropertyMetadata(null));

        /// <summary>
        /// Dictionary of left column cells (for plex containers).
        /// </summary>
        public Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>> PlexCells
        {
            get { return (Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)this.GetValue(PlexCellsProperty); }
            set { this.SetValue(PlexCellsProperty, value); }
        }

        /// <summary>
        /// ConcentrationCells Dependency Property
        /// </summary>
        public static readonly DependencyProperty ConcentrationCellsProperty =
            DependencyProperty.Register(
                "ConcentrationCells",
                typeof(Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>),
                typeof(MultiplexConcentrationsEditor),
                new PropertyMetadata(null));

        /// <summary>
        /// Dictionary of left column cells (for analytes).
        /// </summary>
        public Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>> ConcentrationCells
        {
            get { return (Dictionary<int, List<Tuple<string, bool, System.Drawing.Color>>>)this.GetValue(ConcentrationCellsProperty); }
            set { this.SetValue(ConcentrationCellsProperty, value); }
        }

        /// <summary>
        /// Layout Dependency Property
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register(
                "Layout",
                typeof (Layout),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(null, OnLayoutPropertyChanged));

        /// <summary>
        /// Rebuilds the calibrator names, which also resizes every analyte's concentration array,
        /// then recomputes the shown concentrations and resizes the grids. Setting the property to
        /// null returns early, so the previous calibrators stay.
        /// </summary>
        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            // Parsed as (e.NewValue is Layout) == false, so a null value also returns here.
            if(e.NewValue is Layout == false)
                return;

            // Calibrator names must come first because every concentration array has one entry per
            // calibrator. InitializeGrids comes last so the grid row counts match the new data.
            self.FillCalibratorNames();
            self.RefreshConcentrations();

            self.InitializeGrids();
        }

        /// <summary>
        /// Layout whose calibrators are shown.
        /// </summary>
        public Layout Layout
        {
            get { return (Layout)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        /// <summary>
        /// ContainerNames Dependency Property
        /// </summary>
        public static readonly DependencyProperty ContainerNamesProperty =
            DependencyProperty.Register(
                "ContainerNames",
                typeof (IEnumerable<string>),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(null, OnContainerNamesPropertyChanged));

        /// <summary>
        /// Rebuilds the analyte names, then resizes the concrete start concentrations and units to
        /// the new count before the grids take that count as their row number. If ContainerNames is
        /// null, FillPlexNames keeps the old names and the resizing uses them.
        /// </summary>
        private static void OnContainerNamesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor) d;
            self.FillPlexNames();
            self.ReCalculateConcreteStartConcentrations();
            self.ReCalculateConcreteUnits();
            self.InitializeGrids();
        }

        /// <summary>
        /// Names of ContainerNames
        /// </summary>
        public IEnumerable<string> ContainerNames
        {
            get { return (IEnumerable<string>)GetValue(ContainerNamesProperty); }
            set { SetValue(ContainerNamesProperty, value); }
        }

        /// <summary>
        /// StartConcentrations Dependency Property
        /// </summary>
        public static readonly DependencyProperty StartConcentrationsProperty =
            DependencyProperty.Register(
                "StartConcentrations",
                typeof (IEnumerable<double>),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(null, OnStartConcentrationsPropertyChanged));

        /// <summary>
        /// Takes a snapshot copy of the new sequence, pads or cuts it to the analyte count,
        /// regenerates concentrations, re-queries the plex cells and then raises
        /// StartConcentrationsUpdated. A null value becomes an empty array, so every analyte falls
        /// back to DefaultStartConcentration.
        /// </summary>
        private static void OnStartConcentrationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            self.m_startConcentrations = self.StartConcentrations != null ? self.StartConcentrations.ToArray() : new double[0];
            self.ReCalculateConcreteStartConcentrations();
            self.RefreshAnalytesDisplay();

            if(self.m_startConcentrationsHandler == null)
                return;
            self.m_startConcentrationsHandler(self, EventArgs.Empty);
        }

        /// <summary>
        /// StartConcentrations of <see cref="ContainerNames"/>.
        /// </summary>
        public IEnumerable<double> StartConcentrations
        {
            get { return (IEnumerable<double>)GetValue(StartConcentrationsProperty); }
            set { SetValue(StartConcentrationsProperty, value); }
        }

        /// <summary>
        /// Actual values of starting concentrations, one for each container. Concentrations that are not specified
        /// get the value of <see cref="DefaultStartConcentration"/>.
        /// </summary>
        public IEnumerable<double> ActualStartConcentrations { get { return m_concreteStartConcentrations; } }

        /// <summary>
        /// Units Dependency Property
        /// </summary>
        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register(
                "Units",
                typeof (IEnumerable<string>),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(null, OnUnitsPropertyChanged));

        /// <summary>
        /// Copies the units and resizes them to the analyte count, then switches equal-units mode
        /// on or off. It refreshes both grids and raises UnitsChanged. SetAllEqualValuesInternal
        /// and cell commits set Units with SetCurrentValue, and they reach this callback that way.
        /// </summary>
        private static void OnUnitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            self.m_units = self.Units != null ? self.Units.ToArray() : new string[0];
            self.ReCalculateConcreteUnits();
            // Example: raw units ["ng/ml","ng/ml"] turn IsEqualUnits on; ["ng/ml","pg/ml"] or an
            // empty list turn it off.
            self.TryConvertToAllEqualUnits();
            self.RefreshAnalytesDisplay();
            self.RefreshConcentrationCells();
            self.OnUnitsChanged();
        }

        /// <summary>
        /// Raises UnitsChanged to listeners. It is called both from the property callback and after
        /// units are applied to all analytes.
        /// </summary>
        private void OnUnitsChanged()
        {
            if (m_unitsHandler == null)
                return;
            m_unitsHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// <see cref="Units"/> of calibration analytes.
        /// </summary>
        public IEnumerable<string> Units
        {
            get { return (IEnumerable<string>)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }

        /// <summary>
        /// Actual value of units shown in UI. See <see cref="ActualStartConcentrations"/> for more information.
        /// </summary>
        public IEnumerable<string> ActualUnits { get { return m_concreteUnits; } }

        /// <summary>
        /// Factor Dependency Property
        /// </summary>
        public static readonly DependencyProperty FactorProperty =
            DependencyProperty.Register(
                "Factor",
                typeof (double),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(0d, OnFactorPropertyChanged));

        /// <summary>
        /// Mirrors the new factor into the factor box, guarded so the box's ValueChanged handler
        /// does not write it back. It then recomputes the concentrations, which only changes values
        /// in sequence mode, and raises FactorUpdated.
        /// </summary>
        private static void OnFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            // Update number box if it's not updating right now
            if (self.m_factorTextBox != null)
            {
                self.m_updateInProgress = true;
                self.m_factorTextBox.Value = self.Factor;
                self.m_updateInProgress = false;
            }
            self.RefreshConcentrations();

            if(self.m_factorHandler == null)
                return;
            self.m_factorHandler(self, EventArgs.Empty);
        }

        /// <summary>
        /// Multiplication factor
        /// </summary>
        public double Factor
        {
            get { return (double)GetValue(FactorProperty); }
            set { SetValue(FactorProperty, value); }
        }

        /// <summary>
        /// OperationType Dependency Property
        /// </summary>
        public static readonly DependencyProperty OperationTypeProperty =
            DependencyProperty.Register(
                "OperationType",
                typeof (OperationType),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(OperationType.Multiplication, OnOperationTypePropertyChanged));

        /// <summary>
        /// Checks the toggle that matches the new operation while m_updatingOperationType is set,
        /// so the toggles' Checked handlers ignore the change. It then recomputes the sequence and
        /// raises OperationTypeUpdated.
        /// </summary>
        private static void OnOperationTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiplexConcentrationsEditor self = (MultiplexConcentrationsEditor) d;
            self.m_updatingOperationType = true;
            if (self.OperationType == OperationType.Multiplication)
            {
                if (self.m_multiplicationToggleButton != null)
                    self.m_multiplicationToggleButton.IsChecked = true;
            }
            if (self.OperationType == OperationType.Division && self.m_divisionToggleButton != null)
            {
                self.m_divisionToggleButton.IsChecked = true;
            }
            self.m_updatingOperationType = false;
            self.RefreshConcentrations();

            if(self.m_operationTypeHandler == null)
                return;
            self.m_operationTypeHandler(self, EventArgs.Empty);
        }

        /// <summary>
        /// Operation among analytes
        /// </summary>
        public OperationType OperationType
        {
            get { return (OperationType)GetValue(OperationTypeProperty); }
            set { SetValue(OperationTypeProperty, value); }
        }

        /// <summary>
        /// StandardType Dependency Property
        /// </summary>
        public static readonly DependencyProperty StandardTypeProperty =
            DependencyProperty.Register(
                "StandardType",
                typeof (int),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(0, OnStandardTypePropertyChanged));

        /// <summary>
        /// A new standard type can select a different sample type, so the calibrator rows, the
        /// concentrations and the grid sizes are rebuilt, as for a Layout change.
        /// </summary>
        private static void OnStandardTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            self.FillCalibratorNames();
            self.RefreshConcentrations();
            self.InitializeGrids();
        }

        /// <summary>
        /// Id of the sample type whose groups are the calibrator rows.
        /// </summary>
        public int StandardType
        {
            get { return (int)GetValue(StandardTypeProperty); }
            set { SetValue(StandardTypeProperty, value); }
        }

        /// <summary>
        /// FormattingType Dependency Property
        /// </summary>
        public static readonly DependencyProperty FormattingTypeProperty =
            DependencyProperty.Register(
                "FormattingType",
                typeof (MatrixNumericalFormattingType),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(MatrixNumericalFormattingType.Scientific));

        /// <summary>
        /// How numbers should be formatted. Used for determining whether values are same or not.
        /// </summary>
        public MatrixNumericalFormattingType FormattingType
        {
            get { return (MatrixNumericalFormattingType)GetValue(FormattingTypeProperty); }
            set { SetValue(FormattingTypeProperty, value); }
        }

        /// <summary>
        /// FormattingPrecision Dependency Property
        /// </summary>
        public static readonly DependencyProperty FormattingPrecisionProperty =
            DependencyProperty.Register(
                "FormattingPrecision",
                typeof (int),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(6));

        /// <summary>
        /// Precision of formattings <see cref="FormattingType"/>. Used for determining whether values are same or not.
        /// </summary>
        public int FormattingPrecision
        {
            get { return (int)GetValue(FormattingPrecisionProperty); }
            set { SetValue(FormattingPrecisionProperty, value); }
        }

        /// <summary>
        /// DefaultStartConcentration Dependency Property
        /// </summary>
        public static readonly DependencyProperty DefaultStartConcentrationProperty =
            DependencyProperty.Register(
                "DefaultStartConcentration",
                typeof (double),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(double.NaN));

        /// <summary>
        /// Value used for starting concentrations that are not specified. See <see cref="ActualStartConcentrations"/> for more information.
        /// </summary>
        public double DefaultStartConcentration
        {
            get { return (double)GetValue(DefaultStartConcentrationProperty); }
            set { SetValue(DefaultStartConcentrationProperty, value); }
        }

        /// <summary>
        /// IsSequence Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsSequenceProperty =
            DependencyProperty.Register(
                "IsSequence",
                typeof (bool),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(true, OnIsSequencePropertyChanged));

        private static void OnIsSequencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiplexConcentrationsEditor)d).OnIsSequenceChanged();
        }

        /// <summary>
        /// In sequence mode, every analyte's values are regenerated from its start concentration
        /// and Factor. Turning sequence mode off keeps the last generated values, which then become
        /// editable in the calibrator grid. The start-concentration column becomes read-only and is
        /// hidden.
        /// </summary>
        private void OnIsSequenceChanged()
        {
            if (IsSequence) ReCalculateAnalyteConcentrations();

            RefreshAnalytesDisplay();
            RefreshConcentrations();
            RefreshOptionsPanels();
            OnConcentrationsChanged();

            if(m_isSequenceHandler != null)
                m_isSequenceHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Determines whether all analytes share their concentrations.
        /// </summary>
        public bool IsSequence
        {
            get { return (bool)GetValue(IsSequenceProperty); }
            set { SetValue(IsSequenceProperty, value); }
        }

        /// <summary>
        /// IsEqualUnits Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsEqualUnitsProperty =
            DependencyProperty.Register(
                "IsEqualUnits",
                typeof (bool),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(false, OnIsEqualUnitsPropertyChanged));

        /// <summary>
        /// A change made by a binding or by the toggle spreads the first concrete unit to all
        /// analytes. Changes made by TryConvertToAllEqualUnits are skipped because the units there
        /// are already equal.
        /// </summary>
        private static void OnIsEqualUnitsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiplexConcentrationsEditor self = (MultiplexConcentrationsEditor)d;
            if (!self.m_updatingIsEqualUnits)
                self.SetAllEqualValues(false);
        }

        /// <summary>
        /// It determines whether all calibration analytes during titration have the same units.
        /// </summary>
        public bool IsEqualUnits
        {
            get { return (bool)GetValue(IsEqualUnitsProperty); }
            set { SetValue(IsEqualUnitsProperty, value); }
        }

        /// <summary>
        /// IsReadOnly Dependency Property
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                "IsReadOnly",
                typeof (bool),
                typeof (MultiplexConcentrationsEditor),
                new PropertyMetadata(false, IsReadOnlyChangedCallback));

        /// <summary>
        /// Determines whether controls are read only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Points the default style key at this type, so the theme's style and template for this
        /// control are applied.
        /// </summary>
        static MultiplexConcentrationsEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiplexConcentrationsEditor), new FrameworkPropertyMetadata(typeof (MultiplexConcentrationsEditor)));
        }

        /// <summary>
        /// Re-registers the query handlers of both grids; those handlers read IsReadOnly to set
        /// each cell's read-only flag. It also collapses or shows the option and operation panels
        /// that hold the editing buttons.
        /// </summary>
        private static void IsReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (MultiplexConcentrationsEditor)d;
            var isReadonlyNew = (bool)e.NewValue;
            if (self.m_concentrationCellsProcessor != null)
                self.m_concentrationCellsProcessor.SetQueryCellInfoHandler(self.SeriesGridEventsProcessor2ConcentrationGrid_OnQueryCellInfo);
            if (self.m_plexCellsProcessor != null)
                self.m_plexCellsProcessor.SetQueryCellInfoHandler(self.SeriesGridEventsProcessor1PlexGrid_OnQueryCellInfo);

            var visibility = isReadonlyNew ? Visibility.Collapsed : Visibility.Visible;
            if (self.m_plexOptionsPanel != null)
                self.m_plexOptionsPanel.Visibility = visibility;
            if (self.m_concentrationsOptionsPanel != null)
                self.m_concentrationsOptionsPanel.Visibility = visibility;
            if (self.m_operationsPanel != null)
                self.m_operationsPanel.Visibility = visibility;

        }

        #endregion

        #region [Public Properties]

        /// <summary>
        /// Called when value of <see cref="Factor"/> changed.
        /// </summary>
        public event EventHandler FactorUpdated
        {
            // The events keep their handlers in delegate fields so the property callbacks can
            // invoke them directly.
            add { m_factorHandler += value; }
            remove { m_factorHandler -= value; }
        }

        /// <summary>
        /// Called when value of <see cref="OperationType"/> changed.
        /// </summary>
        public event EventHandler OperationTypeUpdated
        {
            add { m_operationTypeHandler += value; }
            remove { m_operationTypeHandler -= value; }
        }

        /// <summary>
        /// Called when value of <see cref="StartConcentrations"/> changed.
        /// </summary>
        public event EventHandler StartConcentrationsUpdated
        {
            add { m_startConcentrationsHandler += value; }
            remove { m_startConcentrationsHandler -= value; }
        }

        /// <summary>
        /// Called whenever Concentrations changed.
        /// </summary>
        public event EventHandler ConcentrationsChanged
        {
            add { m_concentrationHandler += value; }
            remove { m_concentrationHandler -= value; }
        }

        /// <summary>
        /// Called whenever <see cref="IsSequence"/> changed.
        /// </summary>
        public event EventHandler IsSequenceChanged
        {
            add { m_isSequenceHandler += value; }
            remove { m_isSequenceHandler -= value; }
        }

        /// <summary>
        /// Called whenever <see cref="Units"/> of calibration analytes changed.
        /// </summary>
        public event EventHandler UnitsChanged {
            add { m_unitsHandler += value; }
            remove { m_unitsHandler -= value; }
        }

        #endregion

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each template part is handled the same way: its handler is removed from the previous
            // instance, the new instance is fetched, and the handler is added to it. Values are
            // seeded before the handlers are hooked, so the seeding does not feed back into the
            // properties.
            base.OnApplyTemplate();

            // The processors are unsubscribed first, so a re-applied template does not leave them
            // connected to the grids of the old template.
            m_plexCellsProcessor.Unsubscribe();
            m_plexGrid = GetTemplateChild(PlexGridTemplateName) as GridControl;
            if (m_plexGrid != null)
            {
                m_plexCellsProcessor.Subscribe(m_plexGrid);
                m_plexCellsProcessor.RequestQueryCellInfo();
            }

            m_concentrationCellsProcessor.Unsubscribe();
            m_concentrationGrid = GetTemplateChild(ConcentrationsGridTemplateName) as GridControl;
            if (m_concentrationGrid != null)
            {
                m_concentrationCellsProcessor.Subscribe(m_concentrationGrid);
                m_concentrationCellsProcessor.RequestQueryCellInfo();
            }

            if (m_pasteStartConcsButton != null)
            {
                m_pasteStartConcsButton.Click -= OnPasteStartConcsButtonClick;
            }
            m_pasteStartConcsButton = GetTemplateChild(PasteStartConcsButtonTemplateName) as Button;

            if (m_pasteStartConcsButton != null)
            {
                m_pasteStartConcsButton.Click += OnPasteStartConcsButtonClick;
            }

            if (m_pasteUnitsButton != null)
            {
                m_pasteUnitsButton.Click -= OnPasteUnitsButtonClick;
            }
            m_pasteUnitsButton = GetTemplateChild(PasteUnitsButtonTemplateName) as Button;

            if (m_pasteUnitsButton != null)
            {
                m_pasteUnitsButton.Click += OnPasteUnitsButtonClick;
            }

            if (m_pasteConcentrationsButton != null)
            {
                m_pasteConcentrationsButton.Click -= OnPasteConcentrationsButtonClick;
            }
            m_pasteConcentrationsButton = GetTemplateChild(PasteConcentrationsButtonTemplateName) as Button;

            if (m_pasteConcentrationsButton != null)
            {
                m_pasteConcentrationsButton.Click += OnPasteConcentrationsButtonClick;
            }

            if (m_factorTextBox != null)
            {
                m_factorTextBox.ValueChanged -= OnFactorChanged;
            }
            m_factorTextBox = GetTemplateChild(FactorTextBoxTemplateName) as DoubleTextBox;

            if (m_factorTextBox != null)
            {
                // The box gets its value before ValueChanged is hooked, so this write does not
                // reach OnFactorChanged.
                m_factorTextBox.Value = Factor;
                m_factorTextBox.ValueChanged += OnFactorChanged;
            }

            if (m_multiplicationToggleButton != null)
            {
                m_multiplicationToggleButton.Checked -= OnMultiplicationToggleButtonChecked;
            }
            m_multiplicationToggleButton = GetTemplateChild(MultiplicationToggleButtonTemplateName) as ToggleButton;

            if (m_multiplicationToggleButton != null)
            {
                // IsChecked is set before the Checked handler is hooked, so the initial state does
                // not assign OperationType.
                m_multiplicationToggleButton.IsChecked = OperationType == OperationType.Multiplication;
                m_multiplicationToggleButton.Checked += OnMultiplicationToggleButtonChecked;
            }

            if (m_divisionToggleButton != null)
            {
                m_divisionToggleButton.Checked -= OnDivisionToggleButtonChecked;
            }
            m_divisionToggleButton = GetTemplateChild(DivisionToggleButtonTemplateName) as ToggleButton;

            if (m_divisionToggleButton != null)
            {
                m_divisionToggleButton.IsChecked = OperationType == OperationType.Division;
                m_divisionToggleButton.Checked += OnDivisionToggleButtonChecked;
            }

            if (m_equalUnitsToggleButton != null)
            {
                m_equalUnitsToggleButton.Checked -= EqualUnitsToggleButtonOnCheckedChanged;
                m_equalUnitsToggleButton.Unchecked -= EqualUnitsToggleButtonOnCheckedChanged;
            }
            m_equalUnitsToggleButton = GetTemplateChild(EqualUnitsToggleButtonTemplateName) as ToggleButton;

            if (m_equalUnitsToggleButton != null)
            {
                m_equalUnitsToggleButton.IsChecked = IsEqualUnits;
                m_equalUnitsToggleButton.Checked += EqualUnitsToggleButtonOnCheckedChanged;
                m_equalUnitsToggleButton.Unchecked += EqualUnitsToggleButtonOnCheckedChanged;
            }

            if(m_allEqualUnitsTextBox != null) {
                m_allEqualUnitsTextBox.TextChanged -= OnEqualUnitsTextChanged;
            }
            m_allEqualUnitsTextBox = GetTemplateChild("EqualUnitsTextBox") as TextBox;
            if (m_allEqualUnitsTextBox != null)
            {
                // Shows the first raw unit only when equal-units mode is already on; otherwise the
                // box keeps its template text.
                if(IsEqualUnits)
                    m_allEqualUnitsTextBox.Text = this.m_units?.FirstOrDefault() ?? "";
                m_allEqualUnitsTextBox.TextChanged += OnEqualUnitsTextChanged;
            }

            // When the debounce delay ends, the last typed unit is applied to all analytes through
            // OnEqualUnitsDelayElapsed.
            m_fatorDelayed.Elapsed += OnEqualUnitsDelayElapsed;

            // The two scroll viewers are looked up by literal names. AdjustButtonsVisibility sets
            // their bottom margins to leave room for the paste buttons.
            m_plexGridScrollViewer = GetTemplateChild("PlexGridScrollViewer") as ScrollViewer;
            m_concentrationsGridScrollViewer = GetTemplateChild("ConcentrationsGridScrollViewer") as ScrollViewer;

            // The option and operation panels are collapsed in read-only mode, matching what
            // IsReadOnlyChangedCallback does later.
            m_plexOptionsPanel = GetTemplateChild(PlexOptionsPanelTemplateName) as Grid;
            if (m_plexOptionsPanel != null)
                m_plexOptionsPanel.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            m_concentrationsOptionsPanel = GetTemplateChild(ConcentrationsOptionsPanelTemplateName) as Grid;
            if (m_concentrationsOptionsPanel != null)
                m_concentrationsOptionsPanel.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            m_operationsPanel = GetTemplateChild(OperationsPanelTemplateName) as Panel;
            if (m_operationsPanel != null)
                m_operationsPanel.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;

            // Sizes both grids to the current data, then places the paste buttons; the buttons
            // need the grids and their column widths.
            InitializeGrids();
            AdjustButtonsVisibility();
        }

        /// <summary>
        /// The state is the text that was passed to Restart. Dispatcher.Invoke runs the update on
        /// the control's dispatcher thread, because it sets dependency properties and touches the
        /// grids.
        /// </summary>
        private void OnEqualUnitsDelayElapsed(object state)
        {
            var unitValue = (string)state;
            Dispatcher.Invoke(() => SetAllEqualValuesInternal(unitValue));
        }

        /// <summary>
        /// Writes made by SetAllEqualValues are ignored; only typing restarts the debounce.
        /// </summary>
        private void OnEqualUnitsTextChanged(object sender, TextChangedEventArgs e)
        {
            if(m_updatingAllEqualUnits)
                return;

            m_fatorDelayed.Restart(m_allEqualUnitsTextBox.Text);
        }

        private void EqualUnitsToggleButtonOnCheckedChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            SetAllEqualValues(false);
        }

        /// <summary>
        /// In equal-units mode, the first concrete unit is shown in the text box without restarting
        /// the debounce. Unless blockUpdating is true, that unit is also spread to every analyte.
        /// TryConvertToAllEqualUnits passes true because it runs inside a Units change whose units
        /// are already all equal.
        /// </summary>
        private void SetAllEqualValues(bool blockUpdating = false)
        {
            if (IsEqualUnits)
            {
                var newValue = this.m_concreteUnits.FirstOrDefault() ?? "";
                if(m_allEqualUnitsTextBox != null)
                {
                    if(string.Equals(m_allEqualUnitsTextBox.Text, newValue) == false)
                    {
                        m_updatingAllEqualUnits = true;
                        m_allEqualUnitsTextBox.Text = newValue;
                        m_updatingAllEqualUnits = false;
                    }
                }
                if(blockUpdating== false)
                    SetAllEqualValuesInternal(newValue);
            }
            // Runs in either mode, because the units column is hidden whenever IsEqualUnits is
            // true and the paste buttons follow the same flag.
            RefreshOptionsPanels();
        }

        private void SetAllEqualValuesInternal(string newValue)
        {
            // Example: with three analytes and "ng/ml", the result is three copies of "ng/ml".
            // SetCurrentValue keeps any binding on Units and re-enters OnUnitsPropertyChanged,
            // which rebuilds the concrete units from this array.
            this.m_concreteUnits = Enumerable.Repeat(newValue, m_analyteNames.Count).ToArray();
            this.SetCurrentValue(UnitsProperty, this.m_concreteUnits);
            OnUnitsChanged();
            RefreshAnalytesDisplay();
            RefreshConcentrationCells();
            RefreshOptionsPanels();
            RefreshConcentrationGridColumns();
        }

        /// <summary>
        /// The plex grid gets the analyte count and 3 columns, and the calibrator grid gets the
        /// calibrator count and 2 columns. Row 1 of each grid is a header and data starts at grid
        /// row 2. Then the display models are rebuilt, both grids re-query their cells, and the
        /// column widths are recomputed.
        /// </summary>
        private void InitializeGrids()
        {
            if (m_plexGrid != null)
                GridControlExtensions.InitializeGrid(m_plexGrid, m_analyteNames.Count, 3);
            if (m_concentrationGrid != null)
                GridControlExtensions.InitializeGrid(m_concentrationGrid, m_calibratorNames.Count, 2);

            RefreshConcentrationsDisplay();
            m_plexCellsProcessor.RequestQueryCellInfo();
            m_concentrationCellsProcessor.RequestQueryCellInfo();
            RefreshOptionsPanels();
            RefreshConcentrationGridColumns();
        }

        /// <summary>
        /// Measures both grids before the control itself.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            // Both grids are measured against the full constraint before the base measure runs.
            if (m_plexGrid != null)
                m_plexGrid.Measure(constraint);
            if (m_concentrationGrid != null)
                m_concentrationGrid.Measure(constraint);
            return base.MeasureOverride(constraint);
        }

        /// <summary>
        /// Starts editing the given data row of the analytes grid.
        /// </summary>
        /// <param name="row">Data row to focus.</param>
        public void FocusRowCell(int row = 1)
        {
            if (m_plexGrid == null)
                return;
            // Passes the given data row, 1 by default, to the grid extension that starts editing
            // that row.
            GridControlExtensions.BeginEditDataRow(m_plexGrid, row);
        }

        /// <summary>
        /// Picks the standard sample type. If StandardType is 0 or 1, the first calibrator sample
        /// type is used; otherwise the type whose Id equals StandardType. Then one label is made
        /// per sample group, for example three groups of a type named "Cal" give "Cal1", "Cal2",
        /// "Cal3". Without a layout or a match the list is empty, so every analyte's concentration
        /// array becomes empty.
        /// </summary>
        private void FillCalibratorNames()
        {
            StatusLabel[] calibratorNames = new StatusLabel[0];
            var sampleType = Layout == null
                ? null
                : Layout.SampleTypes.FirstOrDefault(st => StandardType <= 1 ? st.IsCalibrator() : st.Id == StandardType);

            if (sampleType != null)
            {
                var standardColour = new BrushConverter();
                // If the colour string does not convert to a brush, the labels are shown on white.
                var brush = standardColour.IsValid(sampleType.Colour)
                    ? (Brush) standardColour.ConvertFrom(sampleType.Colour)
                    : Brushes.White;
                var amountOfDifferentConcentrations =
                    Layout.GetTotalSampleGroupCount(
                        sampleType,
                        usePlexContainers: false);
                calibratorNames = Enumerable.Range(1, amountOfDifferentConcentrations)
                    .Select(i => new StatusLabel
                        {
                            Text = string.Format("{0}{1}", sampleType.Name, i),
                            Color = brush,
                            HasIcon = true
                        }).ToArray();
            }

            m_calibratorNames = calibratorNames;
            // Every analyte's concentration array is rebuilt to the new calibrator count before
            // listeners are told that the concentrations changed.
            ReCalculateAnalyteConcentrations();
            OnConcentrationsChanged();
        }

        /// <summary>
        /// Regenerates sequence values when IsSequence is true, rebuilds the selected analyte's
        /// display models, and raises ConcentrationsChanged unless data is being filled.
        /// </summary>
        private void RefreshConcentrations()
        {
            if (IsSequence)
                ReCalculateAnalyteConcentrations();
            RefreshConcentrationsDisplay();
            OnConcentrationsChanged();
        }

        private void RefreshConcentrationsDisplay()
        {
            // Returns when there is no entry for the selected row, for example before any analytes
            // exist, and keeps the previous display models.
            if (m_currentRow < 0 || m_analyteConcentrations.Count <= m_currentRow)
                return;

            // NaN values become a red Not Specified label. In sequence mode the cells are
            // read-only because their values are derived from the start concentration and Factor.
            m_concentrationColumn = m_analyteConcentrations[m_currentRow].Select(v =>
            {
                var val = NumberToGridObject(v);
                return new RightColumnModel
                {
                    IsNumeric = true,
                    IsReadonly = IsSequence || IsReadOnly,
                    Value = val.Key,
                    Foreground = val.Value
                };
            }).ToList();
            RefreshConcentrationCells();
        }

        private void RefreshAnalytesDisplay()
        {
            m_plexCellsProcessor.RequestQueryCellInfo();
        }

        /// <summary>
        /// Displays calibrator concentration values.
        /// </summary>
        private void RefreshConcentrationCells()
        {
            m_concentrationCellsProcessor.RequestQueryCellInfo();
        }

        /// <summary>
        /// Runs when the plex grid's selection changes. If the data row really changed, it stores
        /// it, then recomputes and shows that analyte's concentrations.
        /// </summary>
        void RefreshListener()
        {
            int currentRow = GridControlExtensions.GetCurrentDataRow(m_plexGrid);
            if (m_currentRow == currentRow)
                return;
            m_currentRow = currentRow;

            RefreshConcentrations();

            GridCurrentCell concentrationCell = m_concentrationGrid.CurrentCell;
            // The calibrator grid's current cell is moved one column and back: right when it is in
            // a column below 2, left otherwise. It ends where it started but passes through a
            // neighbouring column.
            int sign = concentrationCell.ColumnIndex < 2 ? 1 : -1;
            bool moved = concentrationCell.MoveTo(concentrationCell.RowIndex, concentrationCell.ColumnIndex + sign);
            bool moved1 = concentrationCell.MoveTo(concentrationCell.RowIndex, concentrationCell.ColumnIndex - sign);

            RefreshConcentrationGridColumns();
        }

        #region [GridEvents]

        /// <summary>
        /// Called when <see cref="PlexCells"/> cell ia queried by a grid.
        /// </summary>
        /// <param name="rowColumnIndex">Row column index of cell queried.</param>
        /// <param name="gridStyleInfo">Style that displays the queried cell.</param>
        private void SeriesGridEventsProcessor1PlexGrid_OnQueryCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // Row 0 and column 0 are skipped. Grid row 1 holds the headers, and grid row r shows
            // analyte r minus 2, so row 2 is analyte 0.
            if (rowColumnIndex.RowIndex < 1 || rowColumnIndex.ColumnIndex < 1) return;

            // It's header
            if (rowColumnIndex.RowIndex == 1)
            {
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Analyte");
                }

                if (rowColumnIndex.ColumnIndex == 2)
                {
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Start Conc.");
                }

                if (rowColumnIndex.ColumnIndex == 3)
                {
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Units");
                }
            }
            else
            {
                var row = rowColumnIndex.RowIndex - 2;
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    // If the grid has more rows than data, the extra cells are left unstyled. The
                    // early return also skips CollectCellText for them.
                    if (m_analyteNames.Count <= row) return;
                    GridControlExtensions.ApplyLeftColumnStyle(gridStyleInfo, true, m_analyteNames[row]);
                }
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    if (m_concreteStartConcentrations.Count <= row) return;
                    var val = NumberToGridObject(m_concreteStartConcentrations[row]);
                    // The start concentration can be edited only in sequence mode, because outside
                    // it each calibrator value is edited directly. A NaN start shows as a red Not
                    // Specified label.
                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, new RightColumnModel
                    {
                        IsNumeric = true,
                        IsReadonly = IsSequence == false || IsReadOnly,
                        Value = val.Key,
                        Foreground = val.Value
                    });
                }
                if (rowColumnIndex.ColumnIndex == 3)
                {
                    if (m_concreteUnits.Count <= row) return;
                    // Units are plain text in black and can be edited unless the editor is
                    // read-only.
                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, new RightColumnModel
                    {
                        IsNumeric = false,
                        IsReadonly = IsReadOnly,
                        Value = m_concreteUnits[row],
                        Foreground = System.Windows.Media.Brushes.Black
                    });
                }
            }

            // To support merged cells.
            GridControlExtensions.CollectCellText(PlexCells, gridStyleInfo, rowColumnIndex);
        }

        /// <summary>
        /// Called when concentration cell is queried by a grid.
        /// </summary>
        /// <param name="rowColumnIndex">Row column index of cell queried.</param>
        /// <param name="gridStyleInfo">Style that displays the queried cell.</param>
        private void SeriesGridEventsProcessor2ConcentrationGrid_OnQueryCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // Same layout as the plex grid: grid row 1 holds the headers, and grid row r shows
            // calibrator r minus 2.
            if (rowColumnIndex.RowIndex < 1 || rowColumnIndex.ColumnIndex < 1) return;

            if (rowColumnIndex.RowIndex == 1)
            {
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, "Calibrator");
                }
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    // Builds the value header from the selected analyte. For example, analyte
                    // "Alpha" with unit "pg/ml" gives "Alpha Conc. (pg/ml)", an empty unit gives
                    // "Alpha Conc.", and a missing or empty name gives "Conc.".
                    var analyte = m_analyteNames.ElementAtOrDefault(m_currentRow);
                    var analyteName = analyte == null ? null : analyte.Text;
                    var unit = m_concreteUnits.ElementAtOrDefault(m_currentRow);
                    string headerString;
                    if (!string.IsNullOrEmpty(analyteName))
                    {
                        var secondPartOfHeader = string.IsNullOrEmpty(unit) ? "" : " (" + unit + ")";
                        headerString = analyteName + " Conc." + secondPartOfHeader;
                    }
                    else
                    {
                        headerString = PlexGridRightColumnHeader;
                    }
                    GridControlExtensions.ApplyHeaderStyle(gridStyleInfo, true, headerString);
                }
            }
            else
            {
                var row = rowColumnIndex.RowIndex - 2;
                if (rowColumnIndex.ColumnIndex == 1)
                {
                    // Calibrator names are indexed without a bounds check, so the grid's data rows
                    // must not outnumber m_calibratorNames; InitializeGrids sets that row count.
                    GridControlExtensions.ApplyLeftColumnStyle(gridStyleInfo, true, m_calibratorNames[row]);
                }
                if (rowColumnIndex.ColumnIndex == 2)
                {
                    if (m_concentrationColumn.Count <= row) return;
                    GridControlExtensions.ApplyRightColumnStyle(gridStyleInfo, m_concentrationColumn[row]);
                }
            }

            // To support merged cells.
            GridControlExtensions.CollectCellText(ConcentrationCells, gridStyleInfo, rowColumnIndex);
        }

        /// <summary>
        /// Validates and changes concentration values according to event from grid.
        /// </summary>
        /// <remarks>This is called when live editing is used, it should not be called from anywhre else.
        /// </remarks>
        /// <param name="rowColumnIndex">Current row and column</param>
        /// <param name="text">New value of cell text</param>
        private void SeriesGridEventsProcessor1PlexGrid_OnCurrentCellTextChanged(RowColumnIndex rowColumnIndex, string text)
        {
            // Live edits of the start column change only the concrete list; StartConcentrations
            // itself is set on commit. Text that does not parse is ignored until commit. A value
            // equal to the old one under the display formatting returns early and skips the
            // recalculation and the column resizing.
            int row = rowColumnIndex.RowIndex - 2;
            if (rowColumnIndex.ColumnIndex == 2)
            {
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                {
                    var oldNumber = m_concreteStartConcentrations[row];
                    if(AreSameUnderDoubleFormatting(oldNumber, number))
                        return;
                    
                    m_concreteStartConcentrations[row] = number;
                    RefreshConcentrations();
                }
            }
            if (rowColumnIndex.ColumnIndex == 3)
            {
                // Live edits of the units column are written straight into the concrete list. The
                // display is refreshed so the calibrator header shows the new unit.
                m_concreteUnits[row] = text;
                RefreshConcentrationsDisplay();
            }
            RefreshConcentrationGridColumns();
        }

        /// <summary>
        /// Gets the cell edito control for given grid.
        /// </summary>
        /// <param name="grid">Grid which should contain edited control.</param>
        private void SeriesGridEventsProcessor1PlexGrid_OnCellActivated(GridControl grid)
        {
            // If the editor shows the Not Specified placeholder, all of its text is selected so
            // the first keystroke replaces it.
            var editor = GridControlExtensions.GetCellEditorControl(grid);
            if (editor == null) return;
            if (string.Equals(editor.Text, NotSpecifiedLabel, StringComparison.OrdinalIgnoreCase))
            {
                editor.SelectAll();
            }
        }

        /// <summary>
        /// Raised after any concentration change, except while SetAnalyteConcentrations is filling
        /// data.
        /// </summary>
        private void OnConcentrationsChanged()
        {
            if (m_fillingParams) return;
            if (m_concentrationHandler != null)
                m_concentrationHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event fired to specify changes made to analyte cells (Plex grid).
        /// </summary>
        /// <remarks>This is called when live editing is used, it should not be called from anywhre else.
        /// </remarks>
        /// <param name="rowColumnIndex">Row and column of the cell that has been updated.</param>
        /// <param name="gridStyleInfo">Style information like <see cref="Brush"/> or <see cref="object"/>.</param>
        private void SeriesGridEventsProcessor1PlexGrid_OnCommitCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // The old value comes from the raw start concentrations, not the concrete list,
            // because live editing has already written the new number there. For example, a live
            // edit changes 2 to 5 in the concrete list; the raw value is still 2, so the commit
            // sees a change and pushes 5 to StartConcentrations.
            var row = rowColumnIndex.RowIndex - 2;
            if (rowColumnIndex.ColumnIndex == 2)
            {
                double number;
                if (double.TryParse(gridStyleInfo.CellValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                {
                    var oldNumber = Resize(m_startConcentrations, m_analyteNames.Count, DefaultStartConcentration)[row];
                    if (AreSameUnderDoubleFormatting(oldNumber, number))
                        return;

                    m_concreteStartConcentrations[row] = number;
                    // Going through SetCurrentValue keeps any binding on StartConcentrations and
                    // triggers OnStartConcentrationsPropertyChanged, which copies the list,
                    // rebuilds the concrete values and raises StartConcentrationsUpdated.
                    SetCurrentValue(StartConcentrationsProperty, m_concreteStartConcentrations);
                    RefreshConcentrations();
                }
                else
                {
                    // Text that does not parse is replaced by the current concrete value, so the
                    // cell goes back to its last valid number.
                    gridStyleInfo.CellValue = m_concreteStartConcentrations[row];
                }
            }

            if (rowColumnIndex.ColumnIndex == 3)
            {
                // Setting Units re-enters OnUnitsPropertyChanged. That callback may switch
                // equal-units mode on when every unit now matches.
                m_concreteUnits[row] = gridStyleInfo.CellValue.ToString();
                SetCurrentValue(UnitsProperty, m_concreteUnits);
            }
            RefreshOptionsPanels();
        }

        /// <summary>
        /// Event fired to specify changes made to a concentration cells (Concentration grid).
        /// </summary>
        /// <param name="rowColumnIndex">Row and column of the cell that has been updated.</param>
        /// <param name="gridStyleInfo">Style information of the updated cell.</param>
        private void SeriesGridEventsProcessor2ConcentrationGrid_OnCommitCellInfo(RowColumnIndex rowColumnIndex, GridStyleInfo gridStyleInfo)
        {
            // These cells can be edited only outside sequence mode. A parsed number is written
            // into the selected analyte's stored list in place, unless it looks the same as the
            // old value under the display formatting. Text that does not parse is replaced from
            // m_concentrationColumn.
            if (m_currentRow < 0) return;
            double number;
            var row = rowColumnIndex.RowIndex - 2;
            if (double.TryParse(gridStyleInfo.CellValue.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                // This is the same list object kept in m_analyteConcentrations, so the in-place
                // write is what GetAnalyteConcentrations later returns.
                var concentrations = m_analyteConcentrations[m_currentRow];
                var oldNumber = concentrations[row];
                if (AreSameUnderDoubleFormatting(oldNumber, number))
                    return;
                concentrations[row] = number;
                RefreshConcentrationsDisplay();
            }
            else
            {
                gridStyleInfo.CellValue = m_concentrationColumn[row];
            }
            OnConcentrationsChanged();
            RefreshOptionsPanels();
        }

        #endregion

        /// <summary>
        /// Two numbers count as the same when both format to the same string with FormattingType
        /// and FormattingPrecision. Edits that differ only beyond the shown precision therefore
        /// cause no recalculation and no events.
        /// </summary>
        private bool AreSameUnderDoubleFormatting(double first, double second)
        {
            var formatting = new MatrixNumericalFormatting { Type = FormattingType, Precision = (byte)FormattingPrecision };
            return string.Equals(
                DoubleFormatting.Format(first, formatting, null),
                DoubleFormatting.Format(second, formatting, null));
        }

        /// <summary>
        /// Initializes containers for given calibrator.
        /// </summary>
        /// <param name="analyteId">ID of analyte.</param>
        /// <param name="concentrations">Collection of concentrations of particular analyte that we are trying to spread accross the grid. Cannot be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="concentrations"/> is <c>null</c>.</exception>
        public void SetAnalyteConcentrations(int analyteId, IList<double> concentrations)
        {
            // Stores a copy of the values. If needed, it grows the raw start array so that
            // analyteId exists, padding with NaN, and uses the first value as that analyte's start
            // concentration. Example: with 2 raw starts and analyteId 4, the array becomes length
            // 5, indexes 2 and 3 are NaN, and index 4 is concentrations[0]. An empty list cannot
            // be used because element 0 is read.
            if (concentrations == null) throw new ArgumentNullException("concentrations");

            m_fillingParams = true;
            m_analyteConcentrations[analyteId] = concentrations.ToList();
            m_startConcentrations = Resize(m_startConcentrations, Math.Max(analyteId + 1, m_startConcentrations.Length), double.NaN);
            m_startConcentrations[analyteId] = m_analyteConcentrations[analyteId][0];
            // The display is refreshed only outside sequence mode and only for the selected
            // analyte. In sequence mode the next recalculation replaces stored values with
            // generated ones.
            if (!IsSequence && analyteId == m_currentRow)
                this.RefreshConcentrations();
            m_fillingParams = false;
        }

        /// <summary>
        /// Gets concentrations for given calibrator.
        /// </summary>
        /// <param name="analyteId">Id of analyte.</param>
        /// <returns>All concentrations for given calibrator or <c>null</c> upon failure.</returns>
        public IList<double> GetAnalyteConcentrations(int analyteId)
        {
            // Returns the stored list itself, not a copy, or null when no entry exists for that
            // index.
            if (!m_analyteConcentrations.ContainsKey(analyteId)) return null;
            return m_analyteConcentrations[analyteId];
        }

        private void OnPasteStartConcsButtonClick(object sender, RoutedEventArgs e)
        {
            // Any open cell edit is ended first, so its commit runs before the pasted values
            // replace the data.
            if (m_plexGrid != null && m_plexGrid.CurrentCell.IsEditing)
                m_plexGrid.CurrentCell.EndEdit();

            var text = System.Windows.Clipboard.GetText().Trim();
            // The clipboard text is split into lines on CR and LF with empty lines dropped. Each
            // line that does not parse becomes DefaultStartConcentration. Example:
            // "1.5\r\n\r\nabc\n3" gives 1.5, DefaultStartConcentration and 3.
            var concentrationStrings = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var concentrations = concentrationStrings.Select(s => ConcentrationParse(s)).ToArray();
            // Assigning the property runs OnStartConcentrationsPropertyChanged, which pads or cuts
            // the list to the analyte count.
            this.StartConcentrations = concentrations;
            RefreshOptionsPanels();
            RefreshConcentrations();
        }

        private void OnPasteUnitsButtonClick(object sender, RoutedEventArgs e)
        {
            if (m_plexGrid != null && m_plexGrid.CurrentCell.IsEditing)
                m_plexGrid.CurrentCell.EndEdit();

            var text = System.Windows.Clipboard.GetText().Trim();
            // Each non-empty line becomes one unit. Fewer lines than analytes leaves the rest
            // empty after resizing. Assigning Units may also switch equal-units mode.
            var unitStrings = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            this.Units = unitStrings;
            RefreshOptionsPanels();
            RefreshConcentrationGridColumns();
        }

        private void OnPasteConcentrationsButtonClick(object sender, RoutedEventArgs e)
        {
            if (m_plexGrid != null && m_plexGrid.CurrentCell.IsEditing)
                m_plexGrid.CurrentCell.EndEdit();

            var text = System.Windows.Clipboard.GetText().Trim();
            var concentrationStrings = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            var concentrations = concentrationStrings.Select(s => ConcentrationParse(s)).ToArray();
            // The pasted values go to the selected analyte. Without a stored entry for it, nothing
            // changes.
            if (!m_analyteConcentrations.TryGetValue(m_currentRow, out var analyteConcentrations))
                return;
            // Only the overlap is copied: with 5 calibrators and 3 pasted lines, entries 0 to 2
            // change and 3 to 4 keep their values. Extra lines are ignored.
            for (var i = 0; i < Math.Min(analyteConcentrations.Count, concentrations.Length); i++)
            {
                analyteConcentrations[i] = concentrations[i];
            }
            RefreshConcentrations();
            RefreshConcentrationGridColumns();
            OnConcentrationsChanged();
        }

        /// <summary>
        /// Parses with the current culture and float styles. Anything else gives
        /// DefaultStartConcentration, which is NaN unless set, and NaN shows as Not Specified.
        /// </summary>
        private double ConcentrationParse(string s)
        {
            double newValue;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out newValue))
                return newValue;

            return this.DefaultStartConcentration;
        }

        /// <summary>
        /// A click checks this toggle, sets OperationType and unchecks the other toggle. Checks
        /// caused by syncing from the property are ignored.
        /// </summary>
        private void OnDivisionToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (!m_updatingOperationType)
            {
                this.OperationType = OperationType.Division;
                if (m_multiplicationToggleButton != null)
                    m_multiplicationToggleButton.IsChecked = false;
            }
        }

        private void OnMultiplicationToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (!m_updatingOperationType)
            {
                this.OperationType = OperationType.Multiplication;
                if (m_divisionToggleButton != null)
                    m_divisionToggleButton.IsChecked = false;
            }
        }

        /// <summary>
        /// Copies the factor box's new value into Factor, unless the box is only being synced from
        /// Factor.
        /// </summary>
        private void OnFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Don't update if I myself am updating number box - won't work otherwise
            if (m_updateInProgress)
                return;

            Factor = (double)e.NewValue;
        }

        /// <summary>
        /// Example: raw starts [10], 3 analytes and the default NaN give [10, NaN, NaN]. Analyte
        /// concentrations are regenerated from the new list.
        /// </summary>
        private void ReCalculateConcreteStartConcentrations()
        {
            m_concreteStartConcentrations = Resize(m_startConcentrations, m_analyteNames.Count, this.DefaultStartConcentration);
            ReCalculateAnalyteConcentrations();
        }

        private void ReCalculateConcreteUnits()
        {
            // Missing units become empty strings, so every analyte row has a unit cell.
            m_concreteUnits = Resize(m_units, m_analyteNames.Count, "");
        }

        /// <summary>
        /// Switches UI to All Concentrations Equal Units when all units are identical.
        /// </summary>
        void TryConvertToAllEqualUnits()
        {
            // Compares the raw units, not the padded ones. The mode is switched on only when there
            // is at least one unit and all of them are equal.
            if (this.m_units.Any() && this.m_units.GroupBy(s => s).Count() == 1)
            {
                if(this.IsEqualUnits == false)
                {
                    this.m_updatingIsEqualUnits = true;
                    this.SetCurrentValue(IsEqualUnitsProperty, true);
                    this.m_updatingIsEqualUnits = false;
                }

                // The text box is synced, but the units are not spread again, because they already
                // match.
                SetAllEqualValues(true);
            }
            else
            {
                this.m_updatingIsEqualUnits = true;
                this.SetCurrentValue(IsEqualUnitsProperty, false);
                this.m_updatingIsEqualUnits = false;
            }
        }

        /// <summary>
        /// For each analyte index covered by the concrete start concentrations, builds one value
        /// per calibrator. In sequence mode value i is the start scaled by Factor to the power i.
        /// Otherwise the stored value at i is kept if present, and the start concentration is used
        /// past its end. Example: stored [5, 6], start 5 and 4 calibrators give 5, 6, 5, 5.
        /// </summary>
        private void ReCalculateAnalyteConcentrations()
        {
            Func<int, int, double> concentrationFunc;
            if (IsSequence)
            {
                concentrationFunc = (analyte, index) => ScaleConcentration(m_concreteStartConcentrations[analyte], index);
            }
            else
            {
                concentrationFunc = (analyte, index) =>
                {
                    if (m_analyteConcentrations.ContainsKey(analyte))
                    {
                        var concentrations = m_analyteConcentrations[analyte];
                        if (concentrations.Count > index)
                            return concentrations[index];
                    }
                    return m_concreteStartConcentrations[analyte];
                };
            }

            // Each analyte below the analyte count gets a new array. Entries stored under higher
            // keys by SetAnalyteConcentrations are left unchanged.
            for (var analyte = 0; analyte < m_concreteStartConcentrations.Count; analyte++)
            {
                m_analyteConcentrations[analyte] = Enumerable.Range(0, m_calibratorNames.Count)
                    .Select(index => concentrationFunc(analyte, index))
                    .ToArray();
            }
        }

        /// <summary>
        /// Multiplication uses Factor to the power index and division uses Factor to the power of
        /// minus index. Example: start 100, factor 2 and 3 calibrators give 100, 200, 400 with
        /// multiplication, and 100, 50, 25 with division. Index 0 always gives the start, because
        /// Math.Pow returns 1 for exponent 0. A NaN start stays NaN.
        /// </summary>
        private double ScaleConcentration(double startConcentration, int index)
        {
            if (double.IsNaN(startConcentration))
                return double.NaN;

            var factor = Math.Pow(this.Factor, this.OperationType == OperationType.Multiplication ? index : -index);
            return startConcentration * factor;
        }

        /// <summary>
        /// Returns value for display if not NaN, else returns localized Not Specified label and brush.
        /// </summary>
        private KeyValuePair<object, System.Windows.Media.Brush> NumberToGridObject(double value)
        {
            // A number is shown in black. NaN is shown as the Not Specified text in red, and the
            // query handlers use that pair for the cell value and foreground.
            if (!double.IsNaN(value))
                return new KeyValuePair<object, System.Windows.Media.Brush>(value, System.Windows.Media.Brushes.Black);
            else
                return new KeyValuePair<object, System.Windows.Media.Brush>(

                    NotSpecifiedLabel,
                    System.Windows.Media.Brushes.Red);
        }

        private void FillPlexNames()
        {
            // A null value keeps the previous analyte names.
            if (ContainerNames == null)
                return;

            // Analyte labels get no icon and a white colour, unlike the calibrator labels, which
            // carry an icon and the sample type's colour.
            m_analyteNames = ContainerNames.Select(n => new StatusLabel { HasIcon = false, Text = n, Color = Brushes.White }).ToArray();
            GridControlExtensions.FillLeftColumn(m_plexGrid, m_analyteNames, true, false);
            m_plexCellsProcessor.RequestQueryCellInfo();
        }

        private void RefreshConcentrationGridColumns()
        {
            // The calibrator grid's widths are measured from its first rows, because its row count
            // does not depend on the selected analyte.
            AutoSizeGridColumns(m_concentrationGrid, 0);
        }

        private void RefreshOptionsPanels()
        {
            // Outside sequence mode the start-concentration column gets zero width, and in
            // equal-units mode the units column does. The rest are measured around the selected
            // analyte row.
            var excludedColumns = new List<int>();
            if (!IsSequence)
                excludedColumns.Add(2);
            if (IsEqualUnits)
                excludedColumns.Add(3);

            AutoSizeGridColumns(m_plexGrid, m_currentRow, excludedColumns.ToArray());
            AdjustButtonsVisibility();
        }

        void AdjustButtonsVisibility()
        {
            // In sequence mode the start-concentration paste button is shown, with a right margin
            // equal to the units column width so it lines up under the start column. The
            // concentration paste button is hidden. Outside sequence mode the reverse applies.
            if (this.IsSequence)
            {
                if (m_pasteStartConcsButton != null)
                {
                    m_pasteStartConcsButton.Visibility = Visibility.Visible;
                    m_pasteStartConcsButton.Margin = new Thickness(0, 0, m_plexGrid.ColumnWidths[3], 0);
                }
                if (m_pasteConcentrationsButton != null)
                {
                    m_pasteConcentrationsButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (m_pasteStartConcsButton != null)
                {
                    m_pasteStartConcsButton.Visibility = Visibility.Collapsed;
                }
                if (m_pasteConcentrationsButton != null)
                {
                    m_pasteConcentrationsButton.Visibility = Visibility.Visible;
                }
            }

            if (m_pasteUnitsButton != null)
            {
                // The units paste button is hidden in equal-units mode, when one text box sets
                // every unit.
                m_pasteUnitsButton.Visibility = this.IsEqualUnits ? Visibility.Collapsed : Visibility.Visible;
            }

            // The first template button found gives the height reserved under the grids. Two more
            // units are added for margin and border.
            var verticalButton = m_pasteStartConcsButton ?? m_pasteUnitsButton ?? m_pasteConcentrationsButton;
            var buttonHeight = verticalButton == null ? 0d : verticalButton.Height;

            // Margin + border
            if (buttonHeight > 0)
                buttonHeight += 2;

            if (m_plexGridScrollViewer != null)
                m_plexGridScrollViewer.Margin = new Thickness(0, 0, 0, this.IsEqualUnits && !this.IsSequence ? 0 : buttonHeight);
            if(m_concentrationsGridScrollViewer != null)
                m_concentrationsGridScrollViewer.Margin = new Thickness(0, 0, 0, this.IsSequence ? 0 : buttonHeight);
        }

        /// <summary>
        /// Each column from 1 to ColumnCount minus 1 gets the widest measured cell text plus 12 as
        /// its width, and excluded columns get 0. At most 20 rows are sampled, starting 10 rows
        /// above startRow but never above row 1. Example: startRow 0 samples rows 1 to 20, and
        /// startRow 15 samples rows 5 to 24 on a large grid.
        /// </summary>
        private static void AutoSizeGridColumns(GridControl grid, int startRow = 0, params int[] excludedColumns)
        {
            if (grid == null)
                return;

            var measurer = new GridTextMeasurer(grid);
            var widths = Enumerable.Range(1, grid.Model.ColumnCount - 1)
                .Select(column => excludedColumns.Contains(column)
                    ? 0d
                    : Enumerable.Range(Math.Max(1, startRow - 10), Math.Min(20, grid.Model.RowCount - 1))
                        .Select(row => measurer.MeasureCellWidth(grid.Model[row, column].CellValue))
                        .Max() + 12d)
                .ToArray();
            GridControlExtensions.SetColumnWidths(grid, widths);
        }

        /// <summary>
        /// Reads the grid's table font and foreground once, so that many cells can be measured with
        /// the same typeface.
        /// </summary>
        private class GridTextMeasurer
        {
            private readonly GridFontInfo m_gridFontInfo;

            private readonly System.Windows.Media.Brush m_foreground;

            private readonly System.Windows.Media.Typeface m_typeFace;

            public GridTextMeasurer(GridControl grid)
            {
                m_gridFontInfo = grid.Model.TableStyle.Font;
                m_foreground = grid.Model.TableStyle.Foreground.Clone();
                m_typeFace = new System.Windows.Media.Typeface(m_gridFontInfo.FontFamily,
                                                m_gridFontInfo.FontStyle,
                                                m_gridFontInfo.FontWeight,
                                                m_gridFontInfo.FontStretch);
            }

            /// <summary>
            /// A StatusLabel is measured by its Text, plus 20 when it has an icon. Any other value
            /// is measured by ToString, and null by an empty string. Measurement uses FormattedText
            /// with the current culture, left to right.
            /// </summary>
            public double MeasureCellWidth(object colValue)
            {
                var columnModel = colValue as StatusLabel;
                var colIconWidth = columnModel != null && columnModel.HasIcon ? 20 : 0;
                var colStringValue = (columnModel == null ? null : columnModel.Text) ?? (colValue == null ? null : colValue.ToString()) ?? "";
                return new System.Windows.Media.FormattedText(colStringValue,
                                                      System.Globalization.CultureInfo.CurrentCulture,
                                                              System.Windows.FlowDirection.LeftToRight,
                                                              m_typeFace,
                                                              m_gridFontInfo.FontSize,
                                                              m_foreground).Width + colIconWidth;
            }
        }

        /// <summary>
        /// Names looked up with GetTemplateChild. They must match the x:Name values in the control
        /// template, or the matching part stays null and its feature is skipped.
        /// </summary>
        private const string PlexGridTemplateName = "PlexGrid";
        private const string ConcentrationsGridTemplateName = "ConcentrationsGrid";
        private const string PlexOptionsPanelTemplateName = "PlexOptionsPanel";
        private const string ConcentrationsOptionsPanelTemplateName = "ConcentrationsOptionsPanel";
        private const string OperationsPanelTemplateName = "OperationsPanel";
        private const string PasteStartConcsButtonTemplateName = "PasteStartConcsButton";
        private const string PasteUnitsButtonTemplateName = "PasteUnitsButton";
        private const string PasteConcentrationsButtonTemplateName = "PasteConcentrationsButton";
        private const string FactorTextBoxTemplateName = "FactorTextBox";
        private const string MultiplicationToggleButtonTemplateName = "MultiplicationToggleButton";
        private const string DivisionToggleButtonTemplateName = "DivisionToggleButton";
        private const string EqualUnitsToggleButtonTemplateName = "EqualUnitsToggleButton";

        /// <summary>
        /// Always returns a new array of exactly size elements. It keeps the first items of old and
        /// fills the rest with defaultValue, and a null old counts as empty. Examples: [1,2,3]
        /// resized to 2 gives [1,2], and [1] resized to 3 with NaN gives [1,NaN,NaN]. Writing into
        /// the result never changes the input.
        /// </summary>
        static T[] Resize<T>(T[] old, int size, T defaultValue)
        {
            var oldOrNew = old ?? new T[0];
            var newArray = new T[size];
            if (size <= oldOrNew.Length)
                System.Array.Copy(oldOrNew, 0, newArray, 0, size);
            else
            {
                System.Array.Copy(oldOrNew, 0, newArray, 0, oldOrNew.Length);
                for (int i = oldOrNew.Length; i < size; i++)
                {
                    newArray[i] = defaultValue;
                }
            }
            return newArray;
        }
    }

    #endregion
}
