/*
 * Implements a templated WPF control that edits a two-column Syncfusion grid: a label column built
 * from LeftColumnData and a value column whose cells are either typed row by row or generated as a
 * series from a base value, an operation (plus, minus, multiply, divide) and a factor. Incoming
 * values from RightColumnData, SetRightColumnData or a paste are kept in backupRightColumnData. In
 * dose-replicate mode they are reduced to one value per grid row, and they are then written into
 * modelCollection, which OnQueryCellInfo reads to paint the cells. Edits come back through
 * GridOnCommitCellInfo. UpdateModelCollection then expands the rows again by the replicate count,
 * publishes them as ActualRightColumnData and raises DataChanged. The flags
 * forceDisableCollectionChanged, fillingData and suppressDROUpdate mute these chains while the
 * control writes to its own inputs.
 */
namespace NormeRex.Desktop.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using BuildInfo;
    using Data;
    using Data.Series;
    using Syncfusion.Windows.Controls.Cells;
    using Syncfusion.Windows.Controls.Grid;
    using Color = System.Drawing.Color;

    /// <summary>
    /// OnApplyTemplate looks up each part by name and null-checks every lookup. It also looks up
    /// DROPanel and DROComboBox by name, which these attributes do not list.
    /// </summary>
    [TemplatePart(Name = "PasteButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "ResetButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "RepeatTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "SeriesToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "SingleUnitsPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "SingleUnitsEditor", Type = typeof(TextBox))]
    [TemplatePart(Name = "TipTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "OptionsPanel", Type = typeof(Panel))]
    [TemplatePart(Name = "RepeatToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "MinusOperationToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PlusOperationToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "SeriesDataGrid", Type = typeof(GridControl))]
    [TemplatePart(Name = "FactorTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "DivOperationToggle", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "MulOperationToggle", Type = typeof(ToggleButton))]
    public class SeriesTableEditor : Control
    {
        /// <summary>
        /// Fallback used when a numeric cell has no value to load or its text cannot be parsed,
        /// both when data is loaded and when a typed value is converted.
        /// </summary>
        public const double DefaultNumericParameterValue = 1;

        /// <summary>
        /// Decides which operation toggles are visible. On change, ApplyAvailableOperationOptions
        /// also switches SelectedOperation to the first allowed operation when the current one is
        /// no longer allowed.
        /// </summary>
        public static readonly DependencyProperty SeriesOptionsProperty =
            DependencyProperty.Register(nameof(SeriesOptions), typeof(SeriesOptions), typeof(SeriesTableEditor),
                new PropertyMetadata(SeriesOptions.Plus, OnSeriesOptionsChanged));

        /// <summary>
        /// Read-only mirror of the private isSeriesToggleOn flag. Only the IsSeriesToggleOn setter
        /// writes it, so bindings can observe series mode.
        /// </summary>
        public static readonly DependencyPropertyKey IsSeriesOnProperty =
            DependencyProperty.RegisterReadOnly(nameof(IsSeriesOn), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false));

        public static readonly DependencyProperty NameInlineProperty =
            DependencyProperty.Register(nameof(NameInline), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string)));

        public static readonly DependencyProperty DataInlineProperty =
            DependencyProperty.Register(nameof(DataInline), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string)));

        /// <summary>
        /// Setting it to true hides the series toggle and drops an active series back to plain
        /// per-row values.
        /// </summary>
        public static readonly DependencyProperty SeriesDisabledProperty =
            DependencyProperty.Register(nameof(SeriesDisabled), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false, OnSeriesDisabledChanged));

        /// <summary>
        /// Filled per cell by GridControlExtensions.CollectCellText during cell queries and cleared
        /// by FitMinimumCellsWidth. The metadata default is null, so the constructor gives each
        /// instance its own dictionary.
        /// </summary>
        public static readonly DependencyProperty CellsProperty =
            DependencyProperty.Register(nameof(Cells),
                typeof(Dictionary<int, List<Tuple<string, bool, Color>>>), typeof(SeriesTableEditor),
                new PropertyMetadata(default(Dictionary<int, List<Tuple<string, bool, Color>>>)));

        /// <summary>
        /// A change syncs the four operation toggles and regenerates a running series, which also
        /// publishes through UpdateModelCollection.
        /// </summary>
        public static readonly DependencyProperty SelectedOperationProperty =
            DependencyProperty.Register(nameof(SelectedOperation), typeof(SeriesOperationType),
                typeof(SeriesTableEditor), new PropertyMetadata(SeriesOperationType.Plus, OnSelectedOperationChanged));

        /// <summary>
        /// Shows or hides the repeat toggle. Each change also resets any confirmed repeat, so
        /// repeat must be switched on again.
        /// </summary>
        public static readonly DependencyProperty EnableRepeatProperty =
            DependencyProperty.Register(nameof(EnableRepeat), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false, OnEnableRepeatChanged));

        /// <summary>
        /// Read only in OnApplyTemplate, as the starting repeat count when defaultRepeatOption is
        /// still below 1.
        /// </summary>
        public static readonly DependencyProperty RepeatDefaultProperty =
            DependencyProperty.Register(nameof(RepeatDefault), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(8, OnRepeatDefaultChanged));

        public static readonly DependencyProperty LeftColumnTypeProperty =
            DependencyProperty.Register(nameof(LeftColumnType), typeof(LeftColumnType), typeof(SeriesTableEditor),
                new PropertyMetadata(default(LeftColumnType), OnLeftColumnTypeChanged));

        public static readonly DependencyProperty LeftColumnDataProperty =
            DependencyProperty.Register(nameof(LeftColumnData), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string), OnLeftColumnDataChanged));

        public static readonly DependencyProperty LeftColumnTitleProperty =
            DependencyProperty.Register(nameof(LeftColumnTitle), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string), OnLeftColumnTitleChanged));

        public static readonly DependencyProperty LeftColumnContainsIconsProperty =
            DependencyProperty.Register(nameof(LeftColumnContainsIcons), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(true, OnLeftColumnContainsIconsPropertyChanged));

        public static readonly DependencyProperty RightColumnTypeProperty =
            DependencyProperty.Register(nameof(RightColumnType), typeof(RightColumnType), typeof(SeriesTableEditor),
                new PropertyMetadata(default(RightColumnType), OnRightColumnTypeChanged));

        /// <summary>
        /// The default is one shared empty array. The callback acts only on a non-null new value:
        /// it resets series mode and reloads the rows, with sequence detection governed by
        /// AutoResolveSequence.
        /// </summary>
        public static readonly DependencyProperty RightColumnDataProperty =
            DependencyProperty.Register(nameof(RightColumnData), typeof(IEnumerable<string>), typeof(SeriesTableEditor),
                new PropertyMetadata(new string[0], RightColumnDataChangedCallback));

        /// <summary>
        /// Published copy of the value column, expanded by the replicate count, written by
        /// UpdateModelCollection after each accepted change.
        /// </summary>
        public static readonly DependencyPropertyKey ActualRightColumnDataProperty =
            DependencyProperty.RegisterReadOnly(nameof(ActualRightColumnData), typeof(IEnumerable<string>),
                typeof(SeriesTableEditor), new PropertyMetadata(default(IEnumerable<string>)));

        public static readonly DependencyProperty RightColumnTitleProperty =
            DependencyProperty.Register(nameof(RightColumnTitle), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string), OnRightColumnTitleChanged));

        /// <summary>
        /// Prefix for generated names when string data has fewer entries than rows; with the
        /// default, row 3 becomes "Unknown3".
        /// </summary>
        public static readonly DependencyProperty RightColumnStringDefaultBaseProperty =
            DependencyProperty.Register(nameof(RightColumnStringDefaultBase), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata("Unknown"));

        public static readonly DependencyProperty NumberFormattingProperty =
            DependencyProperty.Register(nameof(NumberFormatting), typeof(NumberFormatting), typeof(SeriesTableEditor),
                new PropertyMetadata(default(NumberFormatting), OnNumberFormattingChanged));

        public static readonly DependencyProperty NumberFormattingPrecisionProperty =
            DependencyProperty.Register(nameof(NumberFormattingPrecision), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(default(int), OnNumberFormattingPrecisionChanged));

        /// <summary>
        /// Total number of underlying entries, replicates included. With dose-replicate options the
        /// grid shows fewer rows, and each row stands for NumRows divided by the row count entries.
        /// </summary>
        public static readonly DependencyProperty NumRowsProperty =
            DependencyProperty.Register(nameof(NumRows), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(0, OnNumRowsChanged));

        /// <summary>
        /// Turns on dose-replicate handling: runs of equal neighbouring values collapse into one
        /// grid row, and the combo box lists the divisors of NumRows. It has no change callback and
        /// is read where it is needed.
        /// </summary>
        public static readonly DependencyProperty HasDoseReplicateOptionsProperty =
            DependencyProperty.Register(nameof(HasDoseReplicateOptions), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false));

        /// <summary>
        /// Offset of the first shown model row. OnQueryCellInfo and OnRightColumnCellDataChanged
        /// add it to a grid row index to find the model entry.
        /// </summary>
        public static readonly DependencyProperty VisibleStartIndexProperty =
            DependencyProperty.Register(nameof(VisibleStartIndex), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(0, OnVisibleStartIndexChanged));

        /// <summary>
        /// The coerce callback runs before WPF compares old and new values. When the same value is
        /// set again the change callback will not fire, so the coerce callback re-initializes the
        /// grid itself.
        /// </summary>
        public static readonly DependencyProperty VisibleRangeProperty =
            DependencyProperty.Register(nameof(VisibleRange), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(0, OnVisibleRangePropertyChanged,
                    (d, baseValue) =>
                    {
                        SeriesTableEditor editor = (SeriesTableEditor) d;
                        if (editor.VisibleRange == (int) baseValue)
                        {
                            editor.SetGridVisibleRows();
                        }

                        return baseValue;
                    }));

        public static readonly DependencyProperty IncludePasteButtonProperty =
            DependencyProperty.Register(nameof(IncludePasteButton), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(default(bool), OnIncludePasteButtonChanged));

        public static readonly DependencyProperty IncludeResetButtonProperty =
            DependencyProperty.Register(nameof(IncludeResetButton), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(default(bool), OnIncludeResetButtonChanged));

        public static readonly DependencyProperty IncludeTipTextBlockProperty =
            DependencyProperty.Register(nameof(IncludeTipTextBlock), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(default(bool), OnIncludeTipTextBlockChanged));

        public static readonly DependencyProperty TipTextBlockTextProperty =
            DependencyProperty.Register(nameof(TipTextBlockText), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string), TipTextBlockTextChanged));

        /// <summary>
        /// Disables the whole grid and hides the options panel; OnQueryCellInfo also marks every
        /// value cell read-only.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false, IsReadOnlyChangedCallback));

        /// <summary>
        /// Comma-separated brush strings, one per row. Rows past the end reuse the last entry, and
        /// an invalid string paints white.
        /// </summary>
        public static readonly DependencyProperty LeftColumnColorsProperty =
            DependencyProperty.Register(nameof(LeftColumnColors), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata("", SampleTypeColorChangedCallback));

        /// <summary>
        /// When true, incoming RightColumnData is checked for a numeric sequence, and a match
        /// switches the control into series mode.
        /// </summary>
        public static readonly DependencyProperty AutoResolveSequenceProperty =
            DependencyProperty.Register(nameof(AutoResolveSequence), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(true));

        /// <summary>
        /// Zero-based row of the current cell, set after a debounce by the delay engine. It is -1
        /// while a series without dose-replicate options is shown.
        /// </summary>
        public static readonly DependencyProperty SelectedRowProperty =
            DependencyProperty.Register(nameof(SelectedRow), typeof(int), typeof(SeriesTableEditor),
                new PropertyMetadata(0, SelectedRowChangedCallback));

        public static readonly DependencyProperty IncludeSingleUnitsEditorProperty =
            DependencyProperty.Register(nameof(IncludeSingleUnitsEditor), typeof(bool), typeof(SeriesTableEditor),
                new PropertyMetadata(false, OnIncludeSingleUnitsEditorChanged));

        /// <summary>
        /// Kept in step with the single-units text box: typing sets this property, and setting it
        /// writes the box without echoing back.
        /// </summary>
        public static readonly DependencyProperty SingleUnitsProperty =
            DependencyProperty.Register(nameof(SingleUnits), typeof(string), typeof(SeriesTableEditor),
                new PropertyMetadata(default(string), OnSingleUnitsChanged));

        /// <summary>
        /// Holds the two column titles, not row data. UpdateCellsSizes measures them so each column
        /// is at least as wide as its header.
        /// </summary>
        private readonly SeriesLineViewModel fillOperationModel = new SeriesLineViewModel();

        /// <summary>
        /// One entry per grid row, numDefaultRowsPerSample of them. InitModel clears and rebuilds
        /// it whenever the row count or the data source changes.
        /// </summary>
        private readonly ObservableCollection<SeriesLineViewModel> modelCollection =
            new ObservableCollection<SeriesLineViewModel>();

        /// <summary>
        /// Text of the series base value, which is what the first data row shows in series mode. It
        /// is also replaced by the first element each time BackupRightColumnData is set to a
        /// non-empty array.
        /// </summary>
        private string factorFillText = string.Empty;

        /// <summary>
        /// Debounces selection changes: each cell move restarts it with the new row, so only the
        /// last row reaches SelectedRow.
        /// </summary>
        private readonly DelayOperationEngine rowSelectionDelayEngine = new DelayOperationEngine(200);

        /// <summary>
        /// When false, the grid shows only VisibleRange rows instead of all model rows.
        /// </summary>
        private bool shouldDisplayAllRows = true;

        /// <summary>
        /// Forwards grid events to the handlers registered in the constructor; OnApplyTemplate
        /// subscribes it to the current grid.
        /// </summary>
        private readonly SeriesGridEventsProcessor seriesGridEventsProcessor;

        private GridControl dataGrid;

        private ToggleButton plusOperationToggle;

        private ToggleButton minusOperationToggle;

        private ToggleButton mulOperationToggle;

        private ToggleButton divOperationToggle;

        private TextBox FactorTextBox;

        private ToggleButton repeatToggle;

        private TextBox repeatTextBox;

        private ToggleButton seriesToggle;

        private ButtonBase pasteButton;

        private ButtonBase resetButton;

        private TextBlock tipTextBlock;

        private Panel optionsPanel;

        private Panel singleUnitsPanel;

        private TextBox singleUnitsEditor;

        /// <summary>
        /// DROPanel and DROComboBox are found by name in OnApplyTemplate; the combo box lists the
        /// replicate counts to choose from.
        /// </summary>
        private Panel droPanel;

        private ComboBox droComboBox;

        /// <summary>
        /// Set around writes the control makes to its own inputs. While it is set, DataChanged is
        /// not raised and SingleUnitsEditorOnTextChanged does not echo editor text back into
        /// SingleUnits.
        /// </summary>
        private bool forceDisableCollectionChanged;

        /// <summary>
        /// Whether repeat is switched on. Only then is defaultRepeatOption passed to the value
        /// generator; otherwise 0 is passed.
        /// </summary>
        private bool defaultRepeatOptionConfirmed;

        private int defaultRepeatOption;

        private bool isSeriesToggleOn;

        /// <summary>
        /// Number of rows the grid shows. Without dose-replicate options it equals NumRows. With
        /// them, SetNumDefaultRowsPerSample sets it to NumRows divided by the replicate count, e.g.
        /// 12 entries in triplicate give 4 rows.
        /// </summary>
        private int numDefaultRowsPerSample;

        /// <summary>
        /// Last full data set, expanded by replicates. FillRightColumnDataOnGrid reloads from it
        /// when series mode is turned off or the rows are rebuilt.
        /// </summary>
        private string[] backupRightColumnData;

        /// <summary>
        /// True while FillRightColumnNumbers copies a detected sequence into the fields. It stops
        /// the SelectedOperation change made there from regenerating the cells before FactorValue
        /// and the repeat settings are in place.
        /// </summary>
        private bool fillingData;

        /// <summary>
        /// True while the combo box selection is set from code, so neither its selection handler
        /// nor ApplyRightColumnDataToCells publishes the data a second time.
        /// </summary>
        private bool suppressDROUpdate;

        static SeriesTableEditor()
        {
            // Points the default style key at this type so the theme template for
            // SeriesTableEditor is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SeriesTableEditor),
                new FrameworkPropertyMetadata(typeof(SeriesTableEditor)));
        }

        public SeriesTableEditor()
        {
            // InitModel runs while numDefaultRowsPerSample is still 0, so the model starts empty
            // until NumRows is set.
            InitModel();
            seriesGridEventsProcessor = new SeriesGridEventsProcessor();
            // The processor calls these handlers for cell moves, clipboard checks, cell painting
            // and key presses in the grid.
            seriesGridEventsProcessor.SetSelectedRowChangedHandler(OnSelectedCellChanged);
            seriesGridEventsProcessor.SetClipboarsValidationHandler(OnClipboardDataValidationCallback);
            seriesGridEventsProcessor.SetQueryCellInfoHandler(OnQueryCellInfo);
            seriesGridEventsProcessor.SetCustomCellKeyDownHandler(OnCellKeyDownHandler);
            Cells = new Dictionary<int, List<Tuple<string, bool, Color>>>();
            rowSelectionDelayEngine.Elapsed += OnRowSelectionDelayEngineElapsed;
        }

        public SeriesOptions SeriesOptions
        {
            get => (SeriesOptions) GetValue(SeriesOptionsProperty);
            set => SetValue(SeriesOptionsProperty, value);
        }

        public bool IsSeriesOn => (bool) GetValue(IsSeriesOnProperty.DependencyProperty);

        public string NameInline
        {
            get => (string) GetValue(NameInlineProperty);
            set => SetValue(NameInlineProperty, value);
        }

        public string DataInline
        {
            get => (string) GetValue(DataInlineProperty);
            set => SetValue(DataInlineProperty, value);
        }

        private static void OnSeriesOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((SeriesTableEditor) d).ApplyAvailableOperationOptions();
        }

        private static void OnSeriesDisabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            if (editor.seriesToggle != null)
            {
                editor.seriesToggle.Visibility =
                    (bool) e.NewValue ? Visibility.Collapsed : Visibility.Visible;
                editor.seriesToggle.IsChecked = false;
            }

            // This runs only when the flag turns on while a series is active. The series is
            // dropped and the stored data is reloaded as plain values, with sequence detection off
            // so series mode cannot switch straight back on.
            if ((bool) e.NewValue && editor.IsSeriesToggleOn)
            {
                editor.IsSeriesToggleOn = false;
                editor.FillRightColumnDataOnGrid(false, true);
                editor.ShowHideGridRows();
            }
        }

        public bool SeriesDisabled
        {
            get => (bool) GetValue(SeriesDisabledProperty);
            set => SetValue(SeriesDisabledProperty, value);
        }

        public Dictionary<int, List<Tuple<string, bool, Color>>> Cells
        {
            get => (Dictionary<int, List<Tuple<string, bool, Color>>>) GetValue(CellsProperty);
            set => SetValue(CellsProperty, value);
        }

        private static void OnSelectedOperationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            SeriesOperationType newValue = (SeriesOperationType) e.NewValue;
            // Each branch detaches its own Checked handler while it checks that toggle, so
            // OnPlusToggleChecked and its siblings do not set SelectedOperation again. The other
            // three toggles are then unchecked directly.
            switch (newValue)
            {
                case SeriesOperationType.Plus:
                    if (editor.plusOperationToggle != null)
                    {
                        editor.plusOperationToggle.Checked -= editor.OnPlusToggleChecked;
                        editor.plusOperationToggle.IsChecked = true;
                        editor.minusOperationToggle.IsChecked =
                        editor.mulOperationToggle.IsChecked =
                        editor.divOperationToggle.IsChecked = false;
                        editor.plusOperationToggle.Checked += editor.OnPlusToggleChecked;
                    }

                    break;
                case SeriesOperationType.Minus:
                    if (editor.minusOperationToggle != null)
                    {
                        editor.minusOperationToggle.Checked -= editor.OnMinusToggleChecked;
                        editor.minusOperationToggle.IsChecked = true;
                        editor.plusOperationToggle.IsChecked =
                        editor.mulOperationToggle.IsChecked =
                        editor.divOperationToggle.IsChecked = false;
                        editor.minusOperationToggle.Checked += editor.OnMinusToggleChecked;
                    }

                    break;
                case SeriesOperationType.Mul:
                    if (editor.mulOperationToggle != null)
                    {
                        editor.mulOperationToggle.Checked -= editor.OnMulToggleChecked;
                        editor.mulOperationToggle.IsChecked = true;
                        editor.minusOperationToggle.IsChecked =
                        editor.plusOperationToggle.IsChecked =
                        editor.divOperationToggle.IsChecked = false;
                        editor.mulOperationToggle.Checked += editor.OnMulToggleChecked;
                    }

                    break;
                case SeriesOperationType.Div:
                    if (editor.divOperationToggle != null)
                    {
                        editor.divOperationToggle.Checked -= editor.OnDivToggleChecked;
                        editor.divOperationToggle.IsChecked = true;
                        editor.minusOperationToggle.IsChecked =
                        editor.mulOperationToggle.IsChecked =
                        editor.plusOperationToggle.IsChecked = false;
                        editor.divOperationToggle.Checked += editor.OnDivToggleChecked;
                    }
                    break;
            }

            // Regenerates and publishes with the new operation; outside series mode this call
            // returns at once.
            editor.ApplyRightColumnDataToCells(true);
        }

        public SeriesOperationType SelectedOperation
        {
            get => (SeriesOperationType) GetValue(SelectedOperationProperty);
            set => SetValue(SelectedOperationProperty, value);
        }

        private static void OnEnableRepeatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // Dropping the confirmation means defaultRepeatOption is no longer passed to the
            // generator until the repeat toggle is clicked again.
            editor.defaultRepeatOptionConfirmed = false;
            if (editor.repeatToggle != null)
            {
                editor.repeatToggle.Visibility =
                    (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed;
                editor.repeatToggle.IsChecked = false;
            }

            if (editor.repeatTextBox != null)
            {
                editor.repeatTextBox.Visibility = Visibility.Collapsed;
            }

            // Regenerates a running series without repeat and publishes the result.
            editor.ApplyRightColumnDataToCells(true);
        }

        public bool EnableRepeat
        {
            get => (bool) GetValue(EnableRepeatProperty);
            set => SetValue(EnableRepeatProperty, value);
        }

        private static void OnRepeatDefaultChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) { }

        public int RepeatDefault
        {
            get => (int) GetValue(RepeatDefaultProperty);
            set => SetValue(RepeatDefaultProperty, value);
        }

        private static void OnLeftColumnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // Relabels the rows, republishes the data and asks the grid to repaint.
            editor.UpdateLeftColumnSampleType();
            editor.UpdateModelCollection();
            editor.seriesGridEventsProcessor.RequestQueryCellInfo();
        }

        public LeftColumnType LeftColumnType
        {
            get => (LeftColumnType) GetValue(LeftColumnTypeProperty);
            set => SetValue(LeftColumnTypeProperty, value);
        }

        private static void OnLeftColumnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // Only the labels change; no data is published.
            editor.UpdateLeftColumnSampleType();
            editor.seriesGridEventsProcessor.RequestQueryCellInfo();
        }

        public string LeftColumnData
        {
            get => (string) GetValue(LeftColumnDataProperty);
            set => SetValue(LeftColumnDataProperty, value);
        }

        private static void OnLeftColumnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // The title goes into fillOperationModel, so UpdateCellsSizes treats it as the
            // column's minimum width.
            editor.fillOperationModel.LeftColumnData = (string) e.NewValue;
            editor.UpdateRepeatUIState();
        }

        public string LeftColumnTitle
        {
            get => (string) GetValue(LeftColumnTitleProperty);
            set => SetValue(LeftColumnTitleProperty, value);
        }

        private static void OnLeftColumnContainsIconsPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            editor.seriesGridEventsProcessor.RequestQueryCellInfo();
        }

        public bool LeftColumnContainsIcons
        {
            get => (bool) GetValue(LeftColumnContainsIconsProperty);
            set => SetValue(LeftColumnContainsIconsProperty, value);
        }

        private static void OnRightColumnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // Rebuilds the rows for the new type. A running series is regenerated without
            // publishing; otherwise the stored data is reloaded as plain values without sequence
            // detection.
            editor.RefreshUIState(RefreshSource.RightColumnChanged);
            editor.FitMinimumCellsWidth();
            editor.UpdateRepeatUIState();
        }

        public RightColumnType RightColumnType
        {
            get => (RightColumnType) GetValue(RightColumnTypeProperty);
            set => SetValue(RightColumnTypeProperty, value);
        }

        private static void RightColumnDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            IEnumerable<string> enumerable = e.NewValue as IEnumerable<string>;
            if (enumerable != null)
            {
                editor.BackupRightColumnData = enumerable.ToArray();
                editor.IsSeriesToggleOn = false;
                // Values are parsed with the invariant culture (useCurrentCulture false), and a
                // detected sequence turns series mode back on. Unlike SetRightColumnData, this
                // path does not call UpdateModelCollection, so ActualRightColumnData is not
                // updated and DataChanged is not raised.
                editor.LoadRightColumnData(editor.BackupRightColumnData, false, !editor.AutoResolveSequence);
                editor.FitMinimumCellsWidth();
            }
        }

        public IEnumerable<string> RightColumnData
        {
            get => (IEnumerable<string>) GetValue(RightColumnDataProperty);
            set => SetValue(RightColumnDataProperty, value);
        }

        public IEnumerable<string> ActualRightColumnData => (IEnumerable<string>) GetValue(ActualRightColumnDataProperty.DependencyProperty);

        private static void OnRightColumnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            editor.fillOperationModel.RightColumnData = (string) e.NewValue;
            editor.UpdateRepeatUIState();
        }

        public string RightColumnTitle
        {
            get => (string) GetValue(RightColumnTitleProperty);
            set => SetValue(RightColumnTitleProperty, value);
        }

        public string RightColumnStringDefaultBase
        {
            get => (string) GetValue(RightColumnStringDefaultBaseProperty);
            set => SetValue(RightColumnStringDefaultBaseProperty, value);
        }

        private static void OnNumberFormattingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).ApplyRightColumnDataToCells(false);
        }

        public NumberFormatting NumberFormatting
        {
            get => (NumberFormatting) GetValue(NumberFormattingProperty);
            set => SetValue(NumberFormattingProperty, value);
        }

        private static void OnNumberFormattingPrecisionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).ApplyRightColumnDataToCells(false);
        }

        public int NumberFormattingPrecision
        {
            get => (int) GetValue(NumberFormattingPrecisionProperty);
            set => SetValue(NumberFormattingPrecisionProperty, value);
        }

        private static void OnNumRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // A value below 1 is replaced by 0, which re-enters this callback once with 0. The
            // reads of NumRows below then see the corrected value, so -3 ends as an empty grid.
            if ((int) e.NewValue < 1)
            {
                editor.NumRows = 0;
            }

            // The row count first equals NumRows. When dose-replicate options are on,
            // SetupComboBox then divides it by the detected replicate count.
            editor.numDefaultRowsPerSample = editor.NumRows;
            editor.SetupComboBox();
            editor.RefreshUIState(RefreshSource.ReplicateChanged);
            editor.FitMinimumCellsWidth();
            editor.RaiseNumRowsChanged();
        }

        public int NumRows
        {
            get => (int) GetValue(NumRowsProperty);
            set => SetValue(NumRowsProperty, value);
        }

        public bool HasDoseReplicateOptions
        {
            get => (bool) GetValue(HasDoseReplicateOptionsProperty);
            set => SetValue(HasDoseReplicateOptionsProperty, value);
        }

        private static void OnVisibleStartIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).SetGridVisibleRows();
        }

        public int VisibleStartIndex
        {
            get => (int) GetValue(VisibleStartIndexProperty);
            set => SetValue(VisibleStartIndexProperty, value);
        }

        private static void OnVisibleRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).SetGridVisibleRows();
        }

        public int VisibleRange
        {
            get => (int) GetValue(VisibleRangeProperty);
            set => SetValue(VisibleRangeProperty, value);
        }

        private static void OnIncludePasteButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            // Each visibility callback skips the part until the template has supplied it, and
            // OnApplyTemplate applies the current value when the part is found.
            if (editor.pasteButton != null)
            {
                editor.pasteButton.Visibility =
                    (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IncludePasteButton
        {
            get => (bool) GetValue(IncludePasteButtonProperty);
            set => SetValue(IncludePasteButtonProperty, value);
        }

        private static void OnIncludeResetButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            if (editor.resetButton != null)
            {
                editor.resetButton.Visibility =
                    (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IncludeResetButton
        {
            get => (bool) GetValue(IncludeResetButtonProperty);
            set => SetValue(IncludeResetButtonProperty, value);
        }

        private static void OnIncludeTipTextBlockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            if (editor.tipTextBlock != null)
            {
                editor.tipTextBlock.Visibility =
                    (bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IncludeTipTextBlock
        {
            get => (bool) GetValue(IncludeTipTextBlockProperty);
            set => SetValue(IncludeTipTextBlockProperty, value);
        }

        private static void TipTextBlockTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            if (editor.tipTextBlock != null)
            {
                editor.tipTextBlock.Text = (string) e.NewValue;
            }
        }

        public string TipTextBlockText
        {
            get => (string) GetValue(TipTextBlockTextProperty);
            set => SetValue(TipTextBlockTextProperty, value);
        }

        private static void IsReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor editor = (SeriesTableEditor) d;
            bool isReadonly = (bool) e.NewValue;
            editor.seriesGridEventsProcessor?.SetQueryCellInfoHandler(editor.OnQueryCellInfo);

            if (editor.dataGrid != null)
            {
                // The whole grid is disabled rather than individual cells, and the options panel
                // is hidden so the series controls cannot be used.
                editor.dataGrid.IsEnabled = !isReadonly;
            }

            if (editor.optionsPanel != null)
            {
                editor.optionsPanel.Visibility = isReadonly ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public bool IsReadOnly
        {
            get => (bool) GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        private static void SampleTypeColorChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).seriesGridEventsProcessor.RequestQueryCellInfo();
        }

        public string LeftColumnColors
        {
            get => (string) GetValue(LeftColumnColorsProperty);
            set => SetValue(LeftColumnColorsProperty, value);
        }

        public bool AutoResolveSequence
        {
            get => (bool) GetValue(AutoResolveSequenceProperty);
            set => SetValue(AutoResolveSequenceProperty, value);
        }

        private static void SelectedRowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SeriesTableEditor) d).RaiseSelectionChanged();
        }

        public int SelectedRow
        {
            get => (int) GetValue(SelectedRowProperty);
            set
            {
                // The debounce callback sets this on every cell move; the check skips setting a
                // row equal to the current one.
                if (SelectedRow != value)
                {
                    SetValue(SelectedRowProperty, value);
                }
            }
        }

        public int AbsoluteSelectedRow
        {
            get
            {
                // In dose-replicate mode the result is SelectedRow times NumRows /
                // numDefaultRowsPerSample, e.g. row 2 of 4 rows over 12 entries gives 2 * 3 = 6.
                // Otherwise VisibleStartIndex is added to SelectedRow.
                if (HasDoseReplicateOptions && numDefaultRowsPerSample >= 1)
                {
                    int numDefaultSamples = NumRows / numDefaultRowsPerSample;
                    return SelectedRow * numDefaultSamples;
                }

                return SelectedRow + VisibleStartIndex;
            }
        }

        public int AbsoluteSelectedReplicateRange
        {
            get
            {
                // Number of entries each grid row stands for. It is 1 when the grid already shows
                // every entry, else NumRows / numDefaultRowsPerSample, e.g. 12 / 4 = 3.
                if (numDefaultRowsPerSample >= NumRows)
                {
                    return 1;
                }

                return NumRows / numDefaultRowsPerSample;
            }
        }

        private static void OnIncludeSingleUnitsEditorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor seriesTableEditor = (SeriesTableEditor) d;
            if (seriesTableEditor.singleUnitsPanel != null)
            {
                seriesTableEditor.singleUnitsPanel.Visibility = (bool) e.NewValue
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public bool IncludeSingleUnitsEditor
        {
            get => (bool) GetValue(IncludeSingleUnitsEditorProperty);
            set => SetValue(IncludeSingleUnitsEditorProperty, value);
        }

        private static void OnSingleUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesTableEditor seriesTableEditor = (SeriesTableEditor) d;
            if (seriesTableEditor.singleUnitsEditor != null)
            {
                // The flag stops SingleUnitsEditorOnTextChanged from writing the same text back
                // into SingleUnits. SingleUnitsChanged is raised even before a template has
                // supplied the editor.
                seriesTableEditor.forceDisableCollectionChanged = true;
                seriesTableEditor.singleUnitsEditor.Text = seriesTableEditor.SingleUnits;
                seriesTableEditor.forceDisableCollectionChanged = false;
            }

            seriesTableEditor.SingleUnitsChanged?.Invoke(seriesTableEditor, EventArgs.Empty);
        }

        public string SingleUnits
        {
            get => (string) GetValue(SingleUnitsProperty);
            set => SetValue(SingleUnitsProperty, value);
        }

        #region ClipboardOperations

        public event Action<SeriesTableEditor, bool> ClipboardCanCutChanged;

        private void RaiseClipboardCanCutChanged() {
            if (ClipboardCanCutChanged != null) {
                // CanCutFromGrid reads dataGrid directly; it is reached here from grid callbacks,
                // which fire only once a template grid is subscribed.
                bool canCut = CanCutFromGrid();
                ClipboardCanCutChanged(this, canCut);
            }
        }

        private bool CanCutFromGrid() {
            TextBox editCell = GridControlExtensions.GetCellEditorControl(dataGrid);
            // Cut is offered only while a cell is being edited and its editor has selected text.
            if (!dataGrid.CurrentCell.IsEditing) {
                return false;
            }

            return editCell != null && editCell.SelectionLength > 0;
        }

        public event Action<SeriesTableEditor, bool> ClipboardCanCopyChanged;

        private void RaiseClipboardCanCopyChanged() {
            if (ClipboardCanCopyChanged != null) {
                // Copy is allowed for a text selection in an open editor or, without one, whenever
                // the grid has a current cell, because ExecuteClipboardCopy copies grid cells.
                bool c = dataGrid != null && (CanCutFromGrid() || dataGrid.CurrentCell.HasCurrentCell);
                ClipboardCanCopyChanged(this, c);
            }
        }

        #endregion

        #region OtherEvents

        public event EventHandler DataChanged;

        private void RaiseDataChanged()
        {
            // Each published change makes the reset button visible again when it is enabled, even
            // while DataChanged is muted. OnResetButtonClick hides it after publishing.
            if (IncludeResetButton && resetButton != null)
            {
                resetButton.Visibility = Visibility.Visible;
            }

            if (DataChanged != null && !forceDisableCollectionChanged)
            {
                DataChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectionChanged;

        private void RaiseSelectionChanged()
        {
            if (SelectionChanged == null)
            {
                return;
            }

            SelectionChanged(this, EventArgs.Empty);
        }

        public event EventHandler SingleUnitsChanged;

        public event EventHandler NumRowsChanged;

        private void RaiseNumRowsChanged()
        {
            if (NumRowsChanged == null)
            {
                return;
            }

            NumRowsChanged(this, EventArgs.Empty);
        }

        #endregion

        #region PublicMethods

        public void SetRightColumnData(string[] data, bool useCurrentCulture, bool ignoreSequence = false)
        {
            // Replaces all values from outside. Series mode is dropped and the data is loaded;
            // unless ignoreSequence is set, a detected sequence can turn series mode back on. The
            // columns are then resized and the result is published.
            IsSeriesToggleOn = false;
            LoadRightColumnData(data, useCurrentCulture, ignoreSequence);
            FitMinimumCellsWidth();
            UpdateModelCollection();
        }

        public string[] GetRightColumnData()
        {
            // Each row is formatted as an invariant string for RightColumnType and then repeated
            // by the replicate count, so 2 rows over NumRows 6 return 6 entries.
            string[] res = modelCollection.Select(l => NumericInputHelper.FormatAsInvariantString(l.RightColumnData, RightColumnType, out bool _))
                .ToArray();
            res = GetRightColumnDataFormattedForSave(res);
            return res;
        }

        public void ExecuteClipboardCut()
        {
            // Works only on an open cell editor: the selected text goes to the clipboard and is
            // removed from the editor's text. Without an editor nothing happens.
            TextBox editCell = GridControlExtensions.GetCellEditorControl(dataGrid);
            if (editCell == null) {
                return;
            }

            Clipboard.SetText(editCell.SelectedText);
            editCell.Text = editCell.Text.Remove(editCell.SelectionStart, editCell.SelectionLength);
        }

        public void ExecuteClipboardCopy()
        {
            dataGrid?.Model.CutPaste.Copy();
        }

        public void ExecuteClipboardPaste()
        {
            if (dataGrid == null || seriesToggle == null) {
                return;
            }

            // The current cell is moved to and activated on grid row 2, column 1, the first data
            // row, before the clipboard is read.
            bool moved = dataGrid.CurrentCell.MoveTo(2, 1);
            bool activated = dataGrid.CurrentCell.Activate(2, 1);

            string text = Clipboard.GetText();
            // An empty clipboard ends the paste here, after the cell move.
            if (string.IsNullOrEmpty(text)) {
                return;
            }

            // Text containing a line break is treated as a list of values and always ends series
            // mode.
            if (text.Contains("\n")) {
                if (seriesToggle != null) {
                    seriesToggle.IsChecked = false;
                }

                UpdateRepeatUIState();
                IsSeriesToggleOn = false;
            }

            // A single line in series mode replaces only the base value; the series is regenerated
            // from it and published.
            if (IsSeriesToggleOn) {
                factorFillText = text;
                ApplyRightColumnDataToCells(true);
            }
            else {
                // Each non-empty line becomes one value with trailing whitespace trimmed, e.g.
                // "1\r\n2\r\n" gives ["1","2"]. With 2 grid rows over NumRows 4 these expand to
                // ["1","1","2","2"], loaded with the current culture and without sequence
                // detection.
                string[] dataSource = text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < dataSource.Length; i++) {
                    dataSource[i] = dataSource[i].TrimEnd();
                }

                string[] data = GetRightColumnDataFormattedForSave(dataSource);
                SetRightColumnData(data, true, true);
            }

            // Recomputes the selected row, repaints the cells and publishes the final rows.
            OnSelectedCellChanged();
            seriesGridEventsProcessor.RequestQueryCellInfo();
            UpdateModelCollection();
        }

        public bool ShouldDisplayAllRows
        {
            get => shouldDisplayAllRows;
            set => shouldDisplayAllRows = value;
        }

        #endregion

        #region InnerProperties

        /// <summary>
        /// Step that OnCalculatingValue applies to each generated value. It is set from the factor
        /// text box or from a detected sequence, and is 0 until then.
        /// </summary>
        private double FactorValue { get; set; }

        private bool IsSeriesToggleOn
        {
            get => isSeriesToggleOn;
            set
            {
                // The private field and the public read-only IsSeriesOn property are always
                // written together.
                isSeriesToggleOn = value;
                SetValue(IsSeriesOnProperty, value);
            }
        }

        private string[] BackupRightColumnData {
            get => backupRightColumnData;
            set {
                backupRightColumnData = value;
                // A non-empty array also makes its first element the series base text, so after
                // each publish the base is the first stored value. Null or empty leaves the base
                // unchanged.
                if (value != null && value.Any()) {
                    factorFillText = value[0];
                }
            }
        }

        #endregion

        #region PrivateMethods

        private void OnClipboardDataValidationCallback()
        {
            // Re-evaluates and reports whether cut and copy are possible. The grid processor calls
            // it, and so does each commit in the value column.
            RaiseClipboardCanCutChanged();
            RaiseClipboardCanCopyChanged();
        }

        /// <summary>
        /// This method is intended to set the Focus on the first cell of the grid.
        /// </summary>
        public void FocusFirstCell()
        {
            GridControlExtensions.BeginEditFirstDataRow(dataGrid);
        }

        /// <summary>
        /// This method is intended to commit the value of the current cell if it is being edited.
        /// </summary>
        public void AcceptChanges()
        {
            if (dataGrid.CurrentCell.IsEditing)
            {
                // Commit the current value of the editor to the underlying cell data.            
                bool canCommit = dataGrid.CurrentCell.ConfirmChanges();
                // Exit the edit mode.
                dataGrid.CurrentCell.EndEdit();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The processor is unsubscribed before it subscribes to the grid from the new
            // template.
            seriesGridEventsProcessor.Unsubscribe();
            dataGrid = GetTemplateChild("SeriesDataGrid") as GridControl;
            if (dataGrid != null)
            {
                dataGrid.IsEnabled = !IsReadOnly;
                seriesGridEventsProcessor.Subscribe(dataGrid);
                // Committed cell values reach OnRightColumnDataChanged through this handler.
                dataGrid.CommitCellInfo += GridOnCommitCellInfo;
            }

            // Each part follows the same pattern: detach handlers from the previous instance, look
            // up the new one, copy the current property values into it, then attach handlers.
            // Attaching last keeps the handlers from firing for the initial values.
            if (seriesToggle != null)
            {
                seriesToggle.Click -= OnSeriesToggleClick;
            }

            seriesToggle = GetTemplateChild("SeriesToggle") as ToggleButton;
            if (seriesToggle != null)
            {
                seriesToggle.Click += OnSeriesToggleClick;
                seriesToggle.Visibility = SeriesDisabled ? Visibility.Collapsed : Visibility.Visible;
            }

            if (plusOperationToggle != null)
            {
                plusOperationToggle.Checked -= OnPlusToggleChecked;
                plusOperationToggle.Unchecked -= OnPlusToggleUnchecked;
            }

            plusOperationToggle = GetTemplateChild("PlusOperationToggle") as ToggleButton;
            if (plusOperationToggle != null)
            {
                plusOperationToggle.IsChecked = SelectedOperation == SeriesOperationType.Plus;
                plusOperationToggle.Checked += OnPlusToggleChecked;
                plusOperationToggle.Unchecked += OnPlusToggleUnchecked;
            }

            if (minusOperationToggle != null)
            {
                minusOperationToggle.Checked -= OnMinusToggleChecked;
                minusOperationToggle.Unchecked -= OnMinusToggleUnchecked;
            }

            minusOperationToggle = GetTemplateChild("MinusOperationToggle") as ToggleButton;
            if (minusOperationToggle != null)
            {
                minusOperationToggle.IsChecked = SelectedOperation == SeriesOperationType.Minus;
                minusOperationToggle.Checked += OnMinusToggleChecked;
                minusOperationToggle.Unchecked += OnMinusToggleUnchecked;
            }

            if (mulOperationToggle != null)
            {
                mulOperationToggle.Checked -= OnMulToggleChecked;
                mulOperationToggle.Unchecked -= OnMulToggleUnchecked;
            }

            mulOperationToggle = GetTemplateChild("MulOperationToggle") as ToggleButton;
            if (mulOperationToggle != null)
            {
                mulOperationToggle.IsChecked = SelectedOperation == SeriesOperationType.Mul;
                mulOperationToggle.Checked += OnMulToggleChecked;
                mulOperationToggle.Unchecked += OnMulToggleUnchecked;
            }

            if (divOperationToggle != null)
            {
                divOperationToggle.Checked -= OnDivToggleChecked;
                divOperationToggle.Unchecked -= OnDivToggleUnchecked;
            }

            divOperationToggle = GetTemplateChild("DivOperationToggle") as ToggleButton;
            if (divOperationToggle != null)
            {
                divOperationToggle.IsChecked = SelectedOperation == SeriesOperationType.Div;
                divOperationToggle.Checked += OnDivToggleChecked;
                divOperationToggle.Unchecked += OnDivToggleUnchecked;
            }

            if (FactorTextBox != null)
            {
                FactorTextBox.TextChanged -= OnFactorTextBoxTextChanged;
            }

            FactorTextBox = GetTemplateChild("FactorTextBox") as TextBox;
            if (FactorTextBox != null) {
                // The factor box shows FactorValue with the current number formatting before its
                // TextChanged handler is attached.
                FactorTextBox.Text = NumericInputHelper.FormatNumber(FactorValue, NumberFormatting,
                    NumberFormattingPrecision, true);
                FactorTextBox.TextChanged += OnFactorTextBoxTextChanged;
            }

            if (repeatToggle != null)
            {
                repeatToggle.Click -= OnRepeatToggleClick;
            }

            repeatToggle = GetTemplateChild("RepeatToggle") as ToggleButton;
            if (repeatToggle != null)
            {
                repeatToggle.Visibility = EnableRepeat ? Visibility.Visible : Visibility.Collapsed;
                repeatToggle.Click += OnRepeatToggleClick;
            }

            if (repeatTextBox != null)
            {
                repeatTextBox.PreviewTextInput -= OnRepeatTextBoxPreviewTextInput;
                repeatTextBox.TextChanged -= OnRepeatTextBoxTextChanged;
            }

            repeatTextBox = GetTemplateChild("RepeatTextBox") as TextBox;
            if (repeatTextBox != null)
            {
                repeatTextBox.Visibility = EnableRepeat && defaultRepeatOptionConfirmed
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                // A repeat count below 1 means none has been chosen or detected yet, so
                // RepeatDefault is used, 8 unless it has been set.
                if (defaultRepeatOption < 1)
                {
                    defaultRepeatOption = RepeatDefault;
                }

                // The flag keeps this write from raising DataChanged; the box's own handlers are
                // attached only afterwards.
                forceDisableCollectionChanged = true;
                repeatTextBox.Text = NumericInputHelper.FormatNumber(defaultRepeatOption, true);
                forceDisableCollectionChanged = false;
                repeatTextBox.TextChanged += OnRepeatTextBoxTextChanged;
                repeatTextBox.PreviewTextInput += OnRepeatTextBoxPreviewTextInput;
            }

            if (pasteButton != null)
            {
                pasteButton.Click -= OnPasteButtonClick;
            }

            pasteButton = GetTemplateChild("PasteButton") as ButtonBase;
            if (pasteButton != null)
            {
                pasteButton.Visibility = IncludePasteButton ? Visibility.Visible : Visibility.Collapsed;
                pasteButton.Click += OnPasteButtonClick;
            }

            if (resetButton != null)
            {
                resetButton.Click -= OnResetButtonClick;
            }

            resetButton = GetTemplateChild("ResetButton") as ButtonBase;
            if (resetButton != null)
            {
                resetButton.Visibility = IncludeResetButton ? Visibility.Visible : Visibility.Collapsed;
                resetButton.Click += OnResetButtonClick;
            }

            tipTextBlock = GetTemplateChild("TipTextBlock") as TextBlock;
            if (tipTextBlock != null)
            {
                tipTextBlock.Visibility = IncludeTipTextBlock ? Visibility.Visible : Visibility.Collapsed;
                tipTextBlock.Text = TipTextBlockText ?? string.Empty;
            }

            optionsPanel = GetTemplateChild("OptionsPanel") as Panel;
            if (optionsPanel != null)
            {
                optionsPanel.Visibility = IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
            }

            singleUnitsPanel = GetTemplateChild("SingleUnitsPanel") as Panel;
            if (singleUnitsPanel != null)
            {
                singleUnitsPanel.Visibility = IncludeSingleUnitsEditor ? Visibility.Visible : Visibility.Collapsed;
            }

            if (singleUnitsEditor != null)
            {
                singleUnitsEditor.TextChanged -= SingleUnitsEditorOnTextChanged;
            }

            singleUnitsEditor = GetTemplateChild("SingleUnitsEditor") as TextBox;
            if (singleUnitsEditor != null)
            {
                singleUnitsEditor.Text = SingleUnits;
                singleUnitsEditor.TextChanged += SingleUnitsEditorOnTextChanged;
            }

            droPanel = GetTemplateChild("DROPanel") as Panel;
            if (droPanel != null)
            {
                droPanel.Visibility = HasDoseReplicateOptions ? Visibility.Visible : Visibility.Collapsed;
            }

            if (droComboBox != null)
            {
                droComboBox.SelectionChanged -= OnDROComboBoxSelectionChanged;
            }

            droComboBox = GetTemplateChild("DROComboBox") as ComboBox;
            if (droComboBox != null)
            {
                droComboBox.SelectionChanged += OnDROComboBoxSelectionChanged;
            }

            // These run last because they use the combo box, the operation toggles and the repeat
            // controls found above.
            SetupComboBox();
            ApplyAvailableOperationOptions();
            UpdateRepeatUIState();
        }

        private void SetupComboBox()
        {
            // Does nothing until the combo box exists and dose-replicate options are on.
            // OnApplyTemplate and OnNumRowsChanged both call it, so whichever comes later fills
            // the combo box.
            if (droComboBox == null || !HasDoseReplicateOptions) {
                return;
            }

            // The items are the divisors of NumRows below NumRows itself, e.g. 1, 2, 3, 4 and 6
            // for 12.
            var options = CalculateDoseReplicateAvailableOptions(NumRows, false).ToList();
            droComboBox.ItemsSource = options;

            // The replicate count is detected from the stored data, e.g. [5,5,7,7,9,9] with
            // NumRows 6 gives 2. It comes from the same divisor list, so it is always one of the
            // items.
            var arr = ExtractDRORightColumnData(BackupRightColumnData ?? new string[0], NumRows,
                out int h);
            if (h < 1) {
                h = 1;
            }

            // The combo box is set with its handler's publish muted, and then the row count
            // becomes NumRows / h, 3 in the example.
            SelectDoseReplicateNumRows(h, true);
            SetNumDefaultRowsPerSample(h);
        }

        private void SelectDoseReplicateNumRows(int newCount, bool forceUpdate)
        {
            IList<int> comboColl = droComboBox?.ItemsSource as IList<int>;
            if (comboColl == null)
            {
                return;
            }

            // IndexOf gives -1 for a count that is not listed, which clears the combo box
            // selection.
            int index = comboColl.IndexOf(newCount);
            if (forceUpdate)
            {
                // Evitar el doble Update...
                suppressDROUpdate = true;
            }

            droComboBox.SelectedIndex = index;
            if (forceUpdate)
            {
                suppressDROUpdate = false;
            }
        }

        private void OnDROComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection counts as 1 replicate, so every entry gets its own row.
            int drototal = (int) (droComboBox.SelectedItem ?? 1);
            SetNumDefaultRowsPerSample(drototal);
            // The rows are rebuilt for the new count and refilled from the stored data; publishing
            // is skipped while the selection is being set from code.
            RefreshUIState(RefreshSource.ReplicateChanged);
            FitMinimumCellsWidth();
            FocusFirstCell();
            if (!suppressDROUpdate) {
                UpdateModelCollection();
            }
        }

        /// <summary>
        /// Establecer en el numDefaultRowsPerSample el número de filas
        /// en función del número de muestras. Si el número de muestras es cero (que no debería)
        /// se produce una excepción.
        /// </summary>
        /// <param name="newCount"></param>
        private void SetNumDefaultRowsPerSample(int newCount)
        {
            if (newCount == 0)
            {
                throw new InvalidOperationException();
            }

            // Example: NumRows 12 with 3 replicates gives 4 rows. When the count exceeds NumRows,
            // e.g. 3 replicates over 2 entries, the row count stays at NumRows.
            int numsamples = NumRows < newCount ? NumRows : NumRows / newCount;
            numDefaultRowsPerSample = numsamples;
            // SelectionChanged is raised because AbsoluteSelectedRow and
            // AbsoluteSelectedReplicateRange depend on this count.
            RaiseSelectionChanged();
        }

        private void LoadRightColumnData(string[] orgdata, bool useCurrentCulture,
            bool ignoreSequence)
        {
            if (orgdata == null)
            {
                orgdata = new string[0];
            }

            // ToArray stores a separate copy of the caller's array; setting it also makes the
            // first element the series base text.
            BackupRightColumnData = orgdata.ToArray();
            int drototal = 0;
            // Only the replicate count is used from the extraction. Outside dose-replicate mode
            // drototal stays 0, so the current row count is kept.
            if (HasDoseReplicateOptions)
            {
                string[] dombina = ExtractDRORightColumnData(orgdata, NumRows, out drototal);
            }

            if (drototal > 0)
            {
                SetNumDefaultRowsPerSample(drototal);
                SelectDoseReplicateNumRows(drototal, true);
            }

            // The model is rebuilt only after the row count is final, then labelled, then filled
            // with values.
            InitModel();
            UpdateLeftColumnSampleType();
            FillRightColumnDataOnGrid(useCurrentCulture, ignoreSequence);
        }

        /// <summary>
        /// Fills the Right Column Data on Grid.
        /// </summary>
        /// <param name="useCurrentCulture">If set to <c>true</c> use current culture.</param>
        /// <param name="ignoreSequence">If set to <c>true</c> ignore sequence.</param>
        private void FillRightColumnDataOnGrid(bool useCurrentCulture, bool ignoreSequence)
        {
            if (BackupRightColumnData == null)
            {
                // Nothing is loaded until data has been stored once.
                return;
            }

            // In dose-replicate mode the stored entries are first reduced to one value per grid
            // row.
            string[] backup = GetOnlyNumDefaultSamplesArray(BackupRightColumnData);
            if (RightColumnType == RightColumnType.Numeric)
            {
                FillRightColumnNumbers(backup, useCurrentCulture, ignoreSequence);
            }
            else
            {
                FillRightColumnStrings(backup);
            }

            UpdateRepeatUIState();
        }

        /// <summary>
        /// Actualiza el grid en función de la configuración del Rightcolumn.
        /// </summary>
        /// <param name="array">Datos que se quieren exhibir en el grid.</param>
        /// <param name="useCurrentCulture"></param>
        /// <param name="ignoreSequence"></param>
        private void FillRightColumnNumbers(string[] array, bool useCurrentCulture, bool ignoreSequence)
        {
            double baseNumber = 0;
            double factorValue = 0;
            // Without a detected sequence, the first operation allowed by SeriesOptions is the
            // default.
            SeriesOperationType operation =
                SeriesOptions.GetAvailableOperations().FirstOrDefault();
            int repeat = 0;
            bool isSequence = false;
            // Callers pass ignoreSequence for pasted and reset data and when reloading after
            // series mode ends.
            if (!ignoreSequence)
            {
                isSequence = RightColumnDataManager.TryResolveNumericSequence(
                    array, SeriesOptions, useCurrentCulture, out baseNumber, out factorValue, out operation,
                    out repeat);
                // A detected sequence is accepted only if it needs no repeat or repeat is enabled.
                // Its factor must also differ from 0 by more than 0.001, otherwise the data stays
                // as plain values.
                isSequence = isSequence && (repeat == 0 || EnableRepeat) && Math.Abs(factorValue) > 0.001;
            }

            if (isSequence)
            {
                IsSeriesToggleOn = true;
                fillingData = true;
                // The base value is stored in invariant form, like a value typed into the first
                // row.
                factorFillText = NumericInputHelper.FormatAsInvariantString(baseNumber, RightColumnType.Numeric,
                    out bool _);
                // Step, operation and repeat are taken over only when there is more than one
                // value. SelectedOperation is set with DataChanged muted, and fillingData keeps it
                // from regenerating yet.
                if (array.Length > 1)
                {
                    FactorValue = factorValue;
                    forceDisableCollectionChanged = true;
                    SelectedOperation = operation;
                    forceDisableCollectionChanged = false;
                    defaultRepeatOptionConfirmed = repeat > 0;
                    defaultRepeatOption = repeat;
                }

                fillingData = false;
                // One regeneration runs with all settings in place; it does not publish.
                ApplyRightColumnDataToCells(false);
            }
            else
            {
                IsSeriesToggleOn = false;
                for (int i = 0; i < modelCollection.Count; i++)
                {
                    var rDataArray = array;
                    // Each row gets its parsed value, or 1 when the array is shorter or the text
                    // does not parse. The text column stores the number formatted in the current
                    // culture, e.g. 2.5 shows as "2,5" under a culture with a decimal comma.
                    double baseValue = (rDataArray.Length > i) &&
                                       NumericInputHelper.TryParseAsDouble(rDataArray[i], useCurrentCulture,
                                           out double number)
                        ? number
                        : DefaultNumericParameterValue;
                    modelCollection[i].RightColumnNumericData = baseValue;
                    modelCollection[i].RightColumnData = baseValue.ToString(CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Actualiza el grid en función de la configuración del RightColumn
        /// </summary>
        /// <param name="array">Array de datos a exhibir.</param>
        private void FillRightColumnStrings(string[] array)
        {
            IsSeriesToggleOn = false;
            for (int i = 0; i < modelCollection.Count; i++)
            {
                var current = modelCollection[i];
                // With 2 values and 4 rows, rows 3 and 4 get "Unknown3" and "Unknown4" under the
                // default base. Values beyond the row count are ignored.
                string rightColumnData = array.Length <= i
                    ? (RightColumnStringDefaultBase + (i + 1))
                    : array[i];
                current.RightColumnData = rightColumnData;
            }
        }

        /// <summary>
        /// Gets the right column data from Grid and format it for save as a string array.
        /// </summary>
        /// <param name="array">Array.</param>
        /// <param name="numSamples"></param>
        private string[] GetRightColumnDataFormattedForSave(IEnumerable<string> array, int numSamples = 0)
        {
            // An explicit numSamples wins. Otherwise the factor is NumRows /
            // numDefaultRowsPerSample when the grid shows fewer rows than NumRows, and 1 when it
            // shows all rows or none. Example: ["a","b"] with NumRows 6 and 2 rows gives
            // a,a,a,b,b,b.
            int numsamples = 1;
            if (numSamples > 0)
            {
                numsamples = numSamples;
            }
            else if (numDefaultRowsPerSample != NumRows && numDefaultRowsPerSample > 0)
            {
                numsamples = NumRows / numDefaultRowsPerSample;
            }

            IEnumerable<string> newdata = array.SelectMany(c => Enumerable.Repeat(c, numsamples));
            return newdata.ToArray();
        }

        /// <summary>
        /// This method iterates between posible "n" divisors of the Collection NumRows value.
        /// </summary>
        /// <returns>The enumeration of divisors.</returns>
        /// <param name="numRows">Number rows to evaluate.</param>
        /// <param name="includeSelf">Indicates if the iterator should include n.</param>
        private static IEnumerable<int> CalculateDoseReplicateAvailableOptions(int numRows,
            bool includeSelf = false)
        {
            // 1 is always yielded, even for 0 or negative numRows. The loop then yields every
            // other divisor up to numRows / 2, so 12 gives 1, 2, 3, 4, 6 and 7 gives only 1.
            yield return 1;
            for (int i = 2; i <= numRows / 2; i++)
            {
                if (numRows % i == 0)
                {
                    yield return i;
                }
            }

            if (includeSelf)
            {
                yield return numRows;
            }
        }

        private void ApplyAvailableOperationOptions()
        {
            if (plusOperationToggle != null)
            {
                // SeriesOptions.Plus still shows the plus toggle.
                plusOperationToggle.Visibility = new[]
                {
                    SeriesOptions.Plus,
                    SeriesOptions.PlusMinus,
                    SeriesOptions.PlusMinusMulDiv
                }.Contains(SeriesOptions) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (minusOperationToggle != null)
            {
                // Minus appears with PlusMinus or PlusMinusMulDiv; multiply and divide appear with
                // MulDiv or PlusMinusMulDiv.
                minusOperationToggle.Visibility = new[]
                {
                    SeriesOptions.PlusMinus,
                    SeriesOptions.PlusMinusMulDiv
                }.Contains(SeriesOptions) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (mulOperationToggle != null)
            {
                mulOperationToggle.Visibility = new[]
                {
                    SeriesOptions.MulDiv,
                    SeriesOptions.PlusMinusMulDiv
                }.Contains(SeriesOptions) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (divOperationToggle != null)
            {
                divOperationToggle.Visibility = new[]
                {
                    SeriesOptions.MulDiv,
                    SeriesOptions.PlusMinusMulDiv
                }.Contains(SeriesOptions) ? Visibility.Visible : Visibility.Collapsed;
            }

            // If the selected operation is not allowed under the new SeriesOptions, the first
            // allowed one is selected with DataChanged muted. That change still regenerates a
            // running series.
            var available = SeriesOptions.GetAvailableOperations();
            if (!available.Contains(SelectedOperation))
            {
                forceDisableCollectionChanged = true;
                SelectedOperation = available.FirstOrDefault();
                forceDisableCollectionChanged = false;
            }
        }

        /// <summary>
        /// Initiate data model to fill grid.
        /// </summary>
        private void InitModel()
        {
            // Rows start with empty texts; with numDefaultRowsPerSample 0 the collection stays
            // empty.
            modelCollection.Clear();
            for (int i = 1; i <= numDefaultRowsPerSample; i++)
            {
                SeriesLineViewModel model = new SeriesLineViewModel
                {
                    LeftColumnData = string.Empty,
                    RightColumnData = string.Empty
                };
                modelCollection.Add(model);
            }
        }

        /// <summary>
        /// Updates the left column (Sample Type) data model to fill grid.
        /// </summary>
        private void UpdateLeftColumnSampleType()
        {
            IList<string> leftColSource;
            // In sequence mode LeftColumnData is a prefix numbered from 1, e.g. "S" gives S1, S2,
            // S3 for 3 rows; a null prefix gives just the numbers.
            if (LeftColumnType == LeftColumnType.Sequence)
            {
                leftColSource = Enumerable.Repeat(LeftColumnData, numDefaultRowsPerSample)
                    .Select((x, i) => x + (i + 1)).ToList();
            }
            else
            {
                // Otherwise LeftColumnData is a comma-separated list with one label per row, and
                // rows without a label show "???".
                string[] leftSource = (LeftColumnData ?? "").Split(new[] {','});
                leftColSource = leftSource.ToList();
            }

            int i = 0;
            foreach (SeriesLineViewModel model in modelCollection)
            {
                model.LeftColumnData = leftColSource.Count > i ? leftColSource[i] : "???";
                i++;
            }
        }

        private void ApplyRightColumnDataToCells(bool updateModel, bool forceApply = false)
        {
            // Skipped while a detected sequence is still being copied into the fields.
            if (fillingData)
            {
                return;
            }

            // Outside series mode nothing is generated unless forceApply is set.
            if (!IsSeriesToggleOn && !forceApply)
            {
                return;
            }

            // The generator gets the base text, OnCalculatingValue as the step, the repeat count
            // only when confirmed (else 0), the row count and the formatting. Item1 of each result
            // is the number and Item2 its display text.
            Tuple<double, string>[] result = RightColumnDataManager.GetRightColumnValues(
                RightColumnType, factorFillText, OnCalculatingValue,
                defaultRepeatOptionConfirmed ? defaultRepeatOption : 0,
                numDefaultRowsPerSample, NumberFormatting, NumberFormattingPrecision, true);
            // A null result leaves the rows as they are.
            if (result == null)
            {
                return;
            }

            // Only as many rows as both the row count and the model hold are written.
            for (int i = 0; i < Math.Min(numDefaultRowsPerSample, modelCollection.Count); i++)
            {
                modelCollection[i].RightColumnData = result[i].Item2;
                modelCollection[i].RightColumnNumericData = result[i].Item1;
            }

            // forceShowAll keeps an open cell edit instead of discarding it.
            ShowHideGridRows(true);
            UpdateCellsSizes();
            if (updateModel && !suppressDROUpdate) {
                UpdateModelCollection();
            }
        }

        private void OnSelectedCellChanged()
        {
            int cellRow;
            // In series mode without dose-replicate options the column is one series, so -1 is
            // reported instead of a row. Otherwise grid row 2, the first data row, maps to 0, and
            // the header row clamps to 0.
            if (IsSeriesToggleOn && !HasDoseReplicateOptions) {
                cellRow = -1;
            }
            else {
                cellRow = Math.Max(dataGrid.CurrentCell.RowIndex - 2, 0);
            }

            rowSelectionDelayEngine.Restart(cellRow);
        }

        private void OnRowSelectionDelayEngineElapsed(object state)
        {
            int cellRow = (int) state;
            // Dispatcher.Invoke runs the assignment on the control's thread, where its dependency
            // properties must be set.
            Dispatcher.Invoke(() => SelectedRow = cellRow);
        }

        private double OnCalculatingValue(double baseValue)
        {
            // Step function for the value generator: applies the selected operation with
            // FactorValue to one value.
            return RightColumnDataManager.PerformOperation(SelectedOperation, baseValue, FactorValue);
        }

        private void GridOnCommitCellInfo(object sender, GridCommitCellInfoEventArgs e)
        {
            // Only commits that carry a value are handled, and all of them are marked handled.
            // Only those in column 2, the value column, change data.
            if (e.Style.HasCellValue)
            {
                if (e.Cell.ColumnIndex == 2)
                {
                    OnClipboardDataValidationCallback();
                    OnRightColumnDataChanged(e.Style, e.Cell.RowIndex);
                }

                e.Handled = true;
            }
        }

        private void OnQueryCellInfo(RowColumnIndex rci, GridStyleInfo style)
        {
            // Row 1 holds the column headers. Rows from 2 on map to model entries at RowIndex +
            // VisibleStartIndex - 2, e.g. grid row 2 with VisibleStartIndex 3 reads entry 3.
            // Column 0 is skipped.
            if (rci.RowIndex == 1)
            {
                switch (rci.ColumnIndex)
                {
                    case 1:
                        GridControlExtensions.ApplyHeaderStyle(style, true, LeftColumnTitle);
                        break;
                    case 2:
                        GridControlExtensions.ApplyHeaderStyle(style, true, RightColumnTitle);
                        break;
                }
            } else if (rci.RowIndex > 1) {
                if (rci.ColumnIndex == 0) {
                    return;
                }

                BrushConverter converter = new BrushConverter();
                // With LeftColumnColors "Red,Blue", entry 3 falls back to "Blue", the last one,
                // and an invalid brush string gives white.
                var colors = (LeftColumnColors ?? "").Split(',');
                int startIndex = VisibleStartIndex > 0 ? VisibleStartIndex : 0;
                int index = rci.RowIndex + startIndex - 2;
                switch (rci.ColumnIndex)
                {
                    case 1:
                        if (index < modelCollection.Count)
                        {
                            string colorStr = colors.ElementAtOrDefault(index) ?? colors.LastOrDefault() ?? "";
                            Brush c = converter.IsValid(colorStr)
                                ? converter.ConvertFrom(colorStr) as Brush
                                : Brushes.White;
                            StatusLabel cm = new StatusLabel
                            {
                                Color = c, HasIcon = LeftColumnContainsIcons,
                                Text = modelCollection[index].LeftColumnData
                            };
                            GridControlExtensions.ApplyLeftColumnStyle(style, true, cm);
                        }

                        break;
                    case 2:
                        if (index < modelCollection.Count)
                        {
                            bool hasNumeric = RightColumnType == RightColumnType.Numeric;
                            // In series mode every row after the first visible one is read-only
                            // because its value is generated, and IsReadOnly locks all rows.
                            // Numeric columns pass the number, other columns pass the text.
                            RightColumnModel rm = new RightColumnModel
                            {
                                IsNumeric = hasNumeric,
                                IsReadonly = (index > VisibleStartIndex && IsSeriesToggleOn) || IsReadOnly,
                                Value = hasNumeric
                                    ? modelCollection[index].RightColumnNumericData
                                    : modelCollection[index].RightColumnData
                            };
                            GridControlExtensions.ApplyRightColumnStyle(style, rm);
                        }

                        break;
                }

                // Cell texts are collected for every data cell, including rows beyond the model.
                GridControlExtensions.CollectCellText(Cells, style, rci);
            }
        }

        private void OnCellKeyDownHandler(GridCellKeyEventArgs args)
        {
            // Applies only in series mode, to Enter, Down and Page Down on the value cell of the
            // first data row.
            if (!IsSeriesToggleOn || (args.Key != Key.Return && args.Key != Key.Down && args.Key != Key.Next) ||
            dataGrid.CurrentCell.RowIndex != 2 ||
            dataGrid.CurrentCell.ColumnIndex != 2)
            {
                return;
            }

            // The cell is moved left and back right, so it stays put, and the key is cancelled so
            // the current cell does not move into the generated rows.
            dataGrid.CurrentCell.MoveLeft(1);
            dataGrid.CurrentCell.MoveRight(1);
            args.Cancel = true;
        }

        private void SetGridVisibleRows(bool skipSizeUpdate = false)
        {
            if (dataGrid == null)
            {
                return;
            }

            // The grid is re-initialized with the visible row count and 2. Callers that resize
            // right afterwards pass skipSizeUpdate.
            GridControlExtensions.InitializeGrid(dataGrid, GetVisibleRange(), 2);

            if (!skipSizeUpdate)
            {
                UpdateCellsSizes();
            }

            dataGrid?.InvalidateMeasure();
        }

        private void UpdateCellsSizes()
        {
            if (dataGrid == null)
            {
                return;
            }

            GridFontInfo font = dataGrid.Model.TableStyle.Font;
            Brush foreground = dataGrid.Model.TableStyle.Foreground.Clone();
            Typeface typeface = new Typeface(font.FontFamily, font.FontStyle, font.FontWeight, font.FontStretch);
            // Widths start at the measured titles and grow to the widest row text in the grid's
            // table font; numeric rows are measured as their number in the current culture.
            double leftWidth = MeasureTextWidth(fillOperationModel.LeftColumnData, typeface, font.FontSize, foreground);
            double rightWidth = MeasureTextWidth(fillOperationModel.RightColumnData, typeface, font.FontSize, foreground);
            if (modelCollection.Count > 0)
            {
                foreach (SeriesLineViewModel line in modelCollection)
                {
                    leftWidth = Math.Max(MeasureTextWidth(line.LeftColumnData, typeface, font.FontSize, foreground),
                        leftWidth);
                    string rightText = RightColumnType != RightColumnType.Numeric
                        ? line.RightColumnData
                        : line.RightColumnNumericData.ToString(CultureInfo.CurrentCulture);
                    rightWidth = Math.Max(MeasureTextWidth(rightText, typeface, font.FontSize, foreground),
                        rightWidth);
                }
            }

            // The fixed amounts 32 and 12 are added to the left and right widths.
            GridControlExtensions.SetColumnWidths(dataGrid, new[] { leftWidth + 32, rightWidth + 12 });
        }

        private double MeasureTextWidth(string text, Typeface typeface, double fontSize, Brush foreground)
        {
            // The grid's DPI scale is used so the measured width matches the grid's rendering.
            FormattedText formattedText = new FormattedText(text, CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeface, fontSize, foreground,
                VisualTreeHelper.GetDpi(dataGrid).PixelsPerDip);
            return formattedText.Width;
        }

        private int GetVisibleRange()
        {
            // All model rows are shown unless ShouldDisplayAllRows was turned off.
            if (!ShouldDisplayAllRows)
            {
                return VisibleRange;
            }

            return numDefaultRowsPerSample;
        }

        private void ShowHideGridRows(bool forceShowAll = false)
        {
            if (dataGrid == null)
            {
                return;
            }

            // Unless forced, an open cell edit is rejected and cancelled first.
            if (dataGrid.CurrentCell.IsEditing && !forceShowAll)
            {
                dataGrid.CurrentCell.RejectChanges();
                dataGrid.CurrentCell.CancelEdit();
            }

            // With no rows there is nothing to select or repaint.
            if (!modelCollection.Any())
            {
                return;
            }

            OnSelectedCellChanged();
            seriesGridEventsProcessor.RequestQueryCellInfo();
        }

        private void UpdateModelCollection()
        {
            // The rows are read twice: once into the backup, which also resets the series base to
            // the first value, and once for the published property.
            BackupRightColumnData = GetRightColumnData();
            SetValue(ActualRightColumnDataProperty, GetRightColumnData());
            RaiseDataChanged();
        }

        private void UpdateRepeatUIState()
        {
            if (repeatTextBox != null)
            {
                // Writing the repeat box fires its TextChanged handler, which regenerates a
                // running series; the flag keeps that from raising DataChanged.
                forceDisableCollectionChanged = true;
                repeatTextBox.Text = defaultRepeatOption.ToString(CultureInfo.CurrentCulture);
                forceDisableCollectionChanged = false;
                repeatTextBox.Visibility = EnableRepeat && defaultRepeatOptionConfirmed
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            if (repeatToggle != null)
            {
                repeatToggle.IsChecked = defaultRepeatOptionConfirmed;
            }

            if (FactorTextBox != null)
            {
                // Writing the factor box also fires its handler, which parses the text back into
                // FactorValue and regenerates a running series.
                FactorTextBox.Text = NumericInputHelper.FormatNumber(FactorValue, NumberFormatting,
                    NumberFormattingPrecision, true);
            }

            if (seriesToggle != null)
            {
                seriesToggle.IsChecked = IsSeriesToggleOn;
            }

            // The grid re-initialization runs muted as well.
            forceDisableCollectionChanged = true;
            SetGridVisibleRows();
            forceDisableCollectionChanged = false;
        }

        private void OnRightColumnDataChanged(GridStyleInfo grs, int rowIndex)
        {
            // A value typed into the first data row becomes the series base in invariant form, in
            // either mode. Text that cannot be converted puts the previous base back into the cell
            // and stops.
            if (rowIndex == 2)
            {
                string formattedValue = NumericInputHelper.FormatAsInvariantString(grs.CellValue, RightColumnType,
                    out bool fmok);
                if (!fmok)
                {
                    grs.CellValue = factorFillText;
                    return;
                }

                factorFillText = formattedValue;
            }

            bool repeatasked = false;
            // In series mode the whole column is regenerated from that base and published.
            // Otherwise only the edited row is updated, and it is published only if it changed.
            if (IsSeriesToggleOn)
            {
                ApplyRightColumnDataToCells(true);
                seriesGridEventsProcessor.RequestQueryCellInfo();
            }
            else
            {
                repeatasked = OnRightColumnCellDataChanged(grs, rowIndex);
            }

            if (repeatasked)
            {
                UpdateModelCollection();
                UpdateCellsSizes();
            }
        }

        private bool OnRightColumnCellDataChanged(GridStyleInfo style, int rowIndex)
        {
            // Same row mapping as OnQueryCellInfo; rows outside the model are ignored.
            int index = rowIndex + VisibleStartIndex - 2;
            if (index >= modelCollection.Count || index < 0)
            {
                return false;
            }

            var modelObj = modelCollection[index];
            string rightColOld = modelObj.RightColumnData;
            bool canConvert = false;
            string rightColNew =
                NumericInputHelper.FormatAsUserString(style.CellValue, RightColumnType, out canConvert);
            // An unchanged value returns false, so nothing is published.
            if (rightColOld.Equals(rightColNew, StringComparison.InvariantCulture))
            {
                return false;
            }

            // Unconvertible input puts the old text back into the cell.
            if (!canConvert)
            {
                style.CellValue = rightColOld;
                return false;
            }

            modelObj.RightColumnData = rightColNew;
            // Numeric columns also store the number parsed with the current culture, or 1 if
            // parsing fails.
            if (RightColumnType == RightColumnType.Numeric)
            {
                if (!double.TryParse(rightColNew, NumberStyles.Float, CultureInfo.CurrentCulture, out double num))
                {
                    num = DefaultNumericParameterValue;
                }

                modelObj.RightColumnNumericData = num;
            }

            return true;
        }

        private void OnPasteButtonClick(object sender, RoutedEventArgs e)
        {
            ExecuteClipboardPaste();
        }

        private void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            // Forzar el cancelar de la edición.
            dataGrid.CurrentCell.CancelEdit();
            // Outside sequence mode the labels in LeftColumnData are read as CSV and used as the
            // values. Otherwise the values are cleared, which fills numeric rows with 1 and string
            // rows with generated names.
            string[] data =
                !string.IsNullOrEmpty(LeftColumnData) && LeftColumnType != LeftColumnType.Sequence
                    ? CsvFormatter.ReadCsvToStrings(LeftColumnData)
                    : new string[0];
            SetRightColumnData(data, true, true);
            UpdateModelCollection();
            // Hiding comes after publishing because RaiseDataChanged makes the button visible
            // again.
            resetButton.Visibility = Visibility.Hidden;
        }

        private void OnSeriesToggleClick(object sender, RoutedEventArgs e)
        {
            // Turning on generates the series from the current base, and turning off reloads the
            // stored data as plain values without sequence detection. The toggles and boxes are
            // then synced and the first cell is opened for editing.
            IsSeriesToggleOn = seriesToggle.IsChecked.GetValueOrDefault();
            if (IsSeriesToggleOn)
            {
                ApplyRightColumnDataToCells(true);
            }
            else
            {
                FillRightColumnDataOnGrid(false, !IsSeriesToggleOn);
                ShowHideGridRows();
            }

            UpdateRepeatUIState();
            FocusFirstCell();
        }

        private void OnRepeatToggleClick(object sender, RoutedEventArgs e)
        {
            // The new repeat state is applied to a running series and published even outside
            // series mode, where the regeneration call returns at once.
            defaultRepeatOptionConfirmed =
                repeatToggle.IsChecked.GetValueOrDefault();
            repeatTextBox.Visibility = EnableRepeat && defaultRepeatOptionConfirmed
                ? Visibility.Visible
                : Visibility.Collapsed;
            ApplyRightColumnDataToCells(true);
            UpdateModelCollection();
        }

        private void OnRepeatTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            int defaultRepeat;
            // Unparsable text, including an empty box, is replaced by the last valid count with
            // the handler detached so the write does not re-enter. A valid count is stored, and
            // either way a running series is regenerated.
            if (!int.TryParse(repeatTextBox.Text, NumberStyles.Integer, CultureInfo.CurrentCulture,
                    out defaultRepeat))
            {
                repeatTextBox.TextChanged -= OnRepeatTextBoxTextChanged;
                repeatTextBox.Text = NumericInputHelper.FormatNumber(defaultRepeatOption, true);
                repeatTextBox.TextChanged += OnRepeatTextBoxTextChanged;
            }
            else
            {
                defaultRepeatOption = defaultRepeat;
            }

            ApplyRightColumnDataToCells(true);
        }

        private void OnRepeatTextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed characters that NumericInputHelper does not allow before they reach the
            // box.
            e.Handled = !NumericInputHelper.IsTextAllowed(e.Text, true);
        }

        private void OnPlusToggleChecked(object sender, RoutedEventArgs e)
        {
            // The operation toggles act as a radio group: checking one selects its operation and
            // clears the others.
            SelectedOperation = SeriesOperationType.Plus;
            minusOperationToggle.IsChecked =
            mulOperationToggle.IsChecked =
            divOperationToggle.IsChecked = false;
        }

        private void OnPlusToggleUnchecked(object sender, RoutedEventArgs e)
        {
            // Re-checks this toggle when the user clears it while the other three are unchecked:
            // (false == false) == false is false, so the negation is true. When another toggle has
            // just been checked, e.g. minus, (true == false) == false is true and the uncheck
            // stands. The other Unchecked handlers follow the same rule.
            if (!(minusOperationToggle.IsChecked == mulOperationToggle.IsChecked ==
                  divOperationToggle.IsChecked))
            {
                plusOperationToggle.IsChecked = true;
                e.Handled = true;
            }
        }

        private void OnMinusToggleChecked(object sender, RoutedEventArgs e)
        {
            SelectedOperation = SeriesOperationType.Minus;
            plusOperationToggle.IsChecked =
            mulOperationToggle.IsChecked =
            divOperationToggle.IsChecked = false;
        }

        private void OnMinusToggleUnchecked(object sender, RoutedEventArgs e)
        {
            if (!(plusOperationToggle.IsChecked == mulOperationToggle.IsChecked ==
                  divOperationToggle.IsChecked))
            {
                minusOperationToggle.IsChecked = true;
                e.Handled = true;
            }
        }

        private void OnMulToggleChecked(object sender, RoutedEventArgs e)
        {
            SelectedOperation = SeriesOperationType.Mul;
            minusOperationToggle.IsChecked =
            plusOperationToggle.IsChecked =
            divOperationToggle.IsChecked = false;
        }

        private void OnMulToggleUnchecked(object sender, RoutedEventArgs e)
        {
            if (!(plusOperationToggle.IsChecked == minusOperationToggle.IsChecked ==
                  divOperationToggle.IsChecked))
            {
                mulOperationToggle.IsChecked = true;
                e.Handled = true;
            }
        }

        private void OnDivToggleChecked(object sender, RoutedEventArgs e)
        {
            SelectedOperation = SeriesOperationType.Div;
            minusOperationToggle.IsChecked =
            mulOperationToggle.IsChecked =
            plusOperationToggle.IsChecked = false;
        }

        private void OnDivToggleUnchecked(object sender, RoutedEventArgs e)
        {
            if (!(plusOperationToggle.IsChecked == minusOperationToggle.IsChecked ==
                  mulOperationToggle.IsChecked))
            {
                divOperationToggle.IsChecked = true;
                e.Handled = true;
            }
        }

        private void OnFactorTextBoxTextChanged(object sender, TextChangedEventArgs args)
        {
            double convertedResult;
            // Invalid text is replaced by the formatted last valid factor with the handler
            // detached, and a valid factor is stored. A running series is regenerated and
            // published either way.
            if (!NumericInputHelper.TryParseAsDouble(FactorTextBox.Text, true, out convertedResult))
            {
                FactorTextBox.TextChanged -= OnFactorTextBoxTextChanged;
                FactorTextBox.Text = NumericInputHelper.FormatNumber(FactorValue, NumberFormatting,
                    NumberFormattingPrecision, true);
                FactorTextBox.TextChanged += OnFactorTextBoxTextChanged;
            }
            else
            {
                FactorValue = convertedResult;
            }

            ApplyRightColumnDataToCells(true);
        }

        private void SingleUnitsEditorOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Skipped while the control itself writes the editor text.
            if (forceDisableCollectionChanged)
            {
                return;
            }

            SingleUnits = singleUnitsEditor.Text;
        }

        private void RefreshUIState(RefreshSource source)
        {
            // Every source except Unspecified rebuilds the rows for the current count and relabels
            // them, leaving the values empty.
            if (source != RefreshSource.Unspecified)
            {
                InitModel();
                UpdateLeftColumnSampleType();
            }

            // && binds tighter than ||. A running series, or a replicate change before any data
            // was stored, is regenerated and published unless the right column type changed;
            // otherwise the stored data is reloaded as plain values.
            if (IsSeriesToggleOn || BackupRightColumnData == null &&
                source == RefreshSource.ReplicateChanged)
            {
                ApplyRightColumnDataToCells(source != RefreshSource.RightColumnChanged);
                return;
            }

            FillRightColumnDataOnGrid(false, true);
        }

        private void FitMinimumCellsWidth()
        {
            // The grid is re-initialized without resizing, and the collected cell texts are
            // cleared so the repaint collects them again. Only then are the widths measured.
            SetGridVisibleRows(true);
            Cells?.Clear();
            seriesGridEventsProcessor.RequestQueryCellInfo();
            UpdateCellsSizes();
        }

        private string[] GetOnlyNumDefaultSamplesArray(string[] array)
        {
            // Data passes through unchanged outside dose-replicate mode or before the row count is
            // set.
            if (!HasDoseReplicateOptions || numDefaultRowsPerSample < 1)
            {
                return array;
            }

            // numDefaultSamples is the replicate factor per grid row, e.g. 12 / 4 = 3; at 1 or
            // less the data already matches the rows.
            int numDefaultSamples = NumRows / numDefaultRowsPerSample;
            if (numDefaultSamples <= 1)
            {
                return array;
            }

            string[] wdata = ExtractDRORightColumnData(array, NumRows, out int combo);

            // If the data repeats in smaller groups than expected, the first rows' worth of the
            // collapsed data is used, e.g. 12 distinct values give their first 4. Otherwise each
            // collapsed value is repeated by the surplus, e.g. groups of 6 with 3 per row give 2
            // values, each repeated twice.
            if (combo < numDefaultSamples)
            {
                return wdata.Take(numDefaultRowsPerSample).ToArray();
            }

            return GetRightColumnDataFormattedForSave(wdata, combo / numDefaultSamples);
        }

        /// <summary>
        /// Extraer los datos de la serie a fillar teniendo en cuenta que el modo DRO está activo, por lo tanto
        /// se extrae el máximo subsample con cada item igual al anterior. Si en caso ese subsample no existe
        /// se devuelven los datos completos.
        /// </summary>
        /// <param name="data">Datos de fill</param>
        /// <param name="totalCells">Total de casilleros</param>
        /// <param name="replicates">DRO Total ..</param>
        /// <returns>El subsample para fillar el grid.</returns>
        private static string[] ExtractDRORightColumnData(string[] data, int totalCells, out int replicates) {
            // Divisors are tried from largest to smallest, so the widest grouping wins:
            // [a,a,b,b,c,c] over 6 cells fails at 3 and matches at 2, returning [a,b,c]. Divisor 1
            // matches any non-empty data, so only an empty array reaches the fallback of 1.
            foreach (int num in CalculateDoseReplicateAvailableOptions(totalCells, false).Reverse().ToList()) {
                if (data.Length > 0 && HasUniqueSampleDuplicates(data, num)) {
                    replicates = num;
                    return Enumerable.Range(0, data.Length / replicates).Select(i => data[i * num]).ToArray();
                }
            }

            replicates = 1;
            return data;
        }

        private static bool HasUniqueSampleDuplicates(string[] array, int divisor)
        {
            // The result is true when the length is a multiple of divisor and every block of
            // divisor elements equals its first element by string value; divisor 1 always passes.
            if (array.Length % divisor > 0)
            {
                return false;
            }

            for (int i = 0; i < array.Length / divisor; i++)
            {
                for (int j = 1; j < divisor; j++)
                {
                    if (array[i * divisor] != array[i * divisor + j])
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Chooses how RefreshUIState reloads. ReplicateChanged and RightColumnChanged rebuild the
        /// rows and Unspecified keeps them; RightColumnChanged also skips publishing when a series
        /// is regenerated.
        /// </summary>
        private enum RefreshSource
        {
            ReplicateChanged = 0,
            Unspecified = 1,
            RightColumnChanged = 2
        }
    }
}
