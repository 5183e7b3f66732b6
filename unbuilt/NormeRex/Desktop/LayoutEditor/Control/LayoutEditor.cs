/*
 * Hosts a templated WPF editor in which the user assigns sample types and group numbers to the
 * positions of one or more plates, and it acts as a thin view over a LayoutEditorViewModel that
 * owns the layout data, the undo history and the fill preview. The constructor subscribes to the
 * view model's events, and OnApplyTemplate then looks up the ribbon buttons, the bottom bar, the
 * plate list and the canvas, wires their input back into view model calls, and fills the lists
 * through Init. Canvas mouse events run a small state machine that either drags out a fill range
 * or erases, and the fill settings window can hold a previewed fill until the user closes it. Most
 * view model events end in ResetPlateView, which decides whether to rebuild the plate list, redraw
 * one container or reload the canvas. Setting CanEditAndSave to false, either before or after the
 * template is applied, locks every editing path.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using App.Interop;
using GongSolutions.Wpf.DragDrop;
using NormeRex.Common;
using NormeRex.Common.Desktop.Saam;
using NormeRex.ContextSensitiveHelper;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using Layout = NormeRex.Data.Layout.LayoutDetails.Layout;


namespace NormeRex.Desktop.LayoutEditor.Control
{
    /// <summary>
    ///     Modified to be a styled control. To use this control in XAML, use the following custom XML namespace.
    ///     xmlns:MyNamespace="clr-namespace:NormeRex.Desktop.LayoutEditor.Control"
    /// </summary>
    [TemplatePart(Name = "PART_ElementTopBarPanel", Type = typeof (UIElement))]
    [TemplatePart(Name = "PART_ElementBottomBarPanel", Type = typeof (UIElement))]
    [TemplatePart(Name = "PART_ElementLayoutGrid", Type = typeof (Grid))]
    [TemplatePart(Name = "ElementGridFirstColumn", Type = typeof (ColumnDefinition))]
    [TemplatePart(Name = "PART_ElementCanvasViewBox", Type = typeof (Viewbox))]
    [TemplatePart(Name = "PART_ElementPlateGrid", Type = typeof (Grid))]
    [TemplatePart(Name = "PART_ElementMainSaam", Type = typeof (SaamHostControl))]
    [TemplatePart(Name = "ElementGridSecondColumn", Type = typeof (ColumnDefinition))]
    [TemplatePart(Name = "PART_ElementPlateListView", Type = typeof (ListView))]
    [TemplatePart(Name = "PART_ElementContainerPlateSplitter", Type = typeof (GridSplitter))]
    public class LayoutEditor : System.Windows.Controls.Control
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate; they must match the names used in the
        /// control's template, or the matching fields stay null.
        /// </summary>
        private const string ElementLayoutGrid = "PART_ElementLayoutGrid";
        private const string ElementBottomBarPanel = "PART_ElementBottomBarPanel";
        private const string ElementTopBarPanel = "PART_ElementTopBarPanel";
        private const string ElementPlateListView = "PART_ElementPlateListView";
        private const string ElementGridFirstColumn = "ElementGridFirstColumn";
        private const string ElementGridSecondColumn = "ElementGridSecondColumn";
        private const string ElementContainerPlateSplitter = "PART_ElementContainerPlateSplitter";
        private const string ElementCanvasViewBox = "PART_ElementCanvasViewBox";
        private const string ElementPlateGrid = "PART_ElementPlateGrid";
        private const string ElementMainSaam = "PART_ElementMainSaam";
        /// <summary>
        /// Registry key under which the width of the plate list is stored between sessions, read in
        /// SetContainerPlateSplitter and written on every resize of the list.
        /// </summary>
        private const string LayoutEditorRegistryKey = "HKEY_CURRENT_USER\\Software\\NormeRex\\NormeRex Desktop\\LayoutEditor";

        /// <summary>
        /// True puts the canvas in fill mode, where a drag marks a range from the pressed cell to
        /// the released cell; false puts it in erase mode. Only EnableDrawMode and EnableEraseMode
        /// change it after Init.
        /// </summary>
        private bool _isMouseRightButtonDownCanvasDrag;
        /// <summary>
        /// Set by CanvasMouseClick and cleared on mouse up, so moves and releases are only handled
        /// while a press is in progress.
        /// </summary>
        private bool _isMouseLeftButtonDown;
        /// <summary>
        /// Cell where the current press started; it becomes the source end of a fill range and is
        /// reset to -1 after each release.
        /// </summary>
        private int _fillSrcPos;

        /// <summary>
        /// Loaded lazily on the first SetCursorType call and then reused.
        /// </summary>
        private Cursor _cursorErase;
        private Cursor _cursorPaint;

        /// <summary>
        /// Created once in the constructor so that property callbacks fired before the template is
        /// applied always have a view model to talk to.
        /// </summary>
        private readonly LayoutEditorViewModel _dataHub;
        /// <summary>
        /// Created once, on the first OnApplyTemplate, and owned by this control for its whole
        /// lifetime.
        /// </summary>
        private FillSettingsWindow _fillSettingsWindow;
        private LayoutCanvasControl _layoutControlPlate;
        private ListView _plateListView;

        private GridSplitter _plateSplitter;
        private Viewbox _plateViewbox;
        private Grid _plateGrid;
        private SaamHostControl _mainSaam;

        private UIElement _topBar;
        private ListView _sampleTypeListView;
        private TextBlock _sampleTypeLabel;
        private UpDown _groupUpDown;

        private UIElement _bottomBar;
        private RibbonButton _saveButton;
        private RibbonButton _clearButton;
        private RibbonButton _addPlateButton;
        private RibbonButton _removePlateButton;
        private RibbonButton _duplicatePlateButton;
        private RibbonButton _undoButton;
        private RibbonButton _redoButton;
        private RibbonToggleButton _eraseButton;
        private RibbonToggleButton _fillButton;
        private RibbonButton _fillSettingsButton;
        private RibbonBar _plateRibbonBar;

        /// <summary>
        /// Setting this property clears the undo history and hands the layout to the view model;
        /// the view model also writes layouts back into it through DataHubOnAssayLayoutsChanged and
        /// DataHubOnLayoutCreated.
        /// </summary>
        public static readonly DependencyProperty UserLayoutProperty = DependencyProperty.Register(
            "UserLayout", typeof (Layout), typeof (LayoutEditor), new FrameworkPropertyMetadata(null, OnUserLayoutChanged));

        public Layout UserLayout
        {
            get { return (Layout) GetValue(UserLayoutProperty); }
            set { SetValue(UserLayoutProperty, value); }
        }

        /// <summary>
        /// The population passed on to the view model, which raises PopulationChanged so that the
        /// plate area and the defaults are rebuilt.
        /// </summary>
        public static readonly DependencyProperty PopulationLayoutProperty = DependencyProperty.Register(
            "PopulationLayout", typeof (LayoutEditorPopulation), typeof (LayoutEditor), new FrameworkPropertyMetadata(null, OnPopulationLayoutChanged));

        public LayoutEditorPopulation PopulationLayout
        {
            get { return (LayoutEditorPopulation) GetValue(PopulationLayoutProperty); }
            set { SetValue(PopulationLayoutProperty, value); }
        }

        /// <summary>
        /// Raised only after validation finds no errors; with Direct routing, only handlers
        /// attached to this control receive it.
        /// </summary>
        public static readonly RoutedEvent SaveAndCloseClickEvent = EventManager.RegisterRoutedEvent(
            "SaveAndCloseClick", RoutingStrategy.Direct, typeof (RoutedEventHandler), typeof (LayoutEditor));

        public event RoutedEventHandler SaveAndCloseClick
        {
            add { AddHandler(SaveAndCloseClickEvent, value); }
            remove { RemoveHandler(SaveAndCloseClickEvent, value); }
        }

        /// <summary>
        /// Defaults to true; when it is false every editing widget is disabled and the canvas
        /// handlers are detached, and several enable checks below also AND in this value.
        /// </summary>
        public static readonly DependencyProperty CanEditAndSaveProperty = DependencyProperty.Register(
            "CanEditAndSave", typeof (bool), typeof (LayoutEditor), new FrameworkPropertyMetadata(true, OnCanEditAndSavePropertyChange));

        public bool CanEditAndSave
        {
            get { return (bool) GetValue(CanEditAndSaveProperty); }
            set { SetValue(CanEditAndSaveProperty, value); }
        }

        /// <summary>
        /// The history is cleared even when the new value is null, so a null layout drops the undo
        /// stack but leaves the view model's current layout in place. WPF does not call this
        /// callback when SetValue is given a value equal to the current one, so writing the same
        /// layout back from the view model does not clear the history a second time.
        /// </summary>
        private static void OnUserLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutEditor = (LayoutEditor)d;
            var newLayout = (Layout)e.NewValue;

            layoutEditor._dataHub.ClearHistory();

            if (newLayout != null)
            {
                layoutEditor._dataHub.SetLayout(newLayout);
            }
        }

        /// <summary>
        /// A null population is ignored and does not clear the previous one.
        /// </summary>
        private static void OnPopulationLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutEditor = (LayoutEditor)d;
            var newLayout = e.NewValue as LayoutEditorPopulation;

            if(newLayout != null)
            {
                layoutEditor._dataHub.SetPopulation(newLayout);
            }
        }

        private static void OnCanEditAndSavePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutEditor = (LayoutEditor)d;
            bool canEditAndSaveValue = (bool)e.NewValue;
            // Only the change to false is acted on. Before the template is applied its parts don't
            // exist yet, so OnApplyTemplate applies the setting then.
            if (!canEditAndSaveValue && layoutEditor._topBar != null)
            {
                // The button fields are filled together with _topBar in OnApplyTemplate, so the
                // _topBar check above stands for all of them.
                layoutEditor._saveButton.IsEnabled = false;
                layoutEditor._clearButton.IsEnabled = false;
                layoutEditor._removePlateButton.IsEnabled = false;
                layoutEditor._addPlateButton.IsEnabled = false;
                layoutEditor._duplicatePlateButton.IsEnabled = false;
                layoutEditor._fillSettingsButton.IsEnabled = false;
                layoutEditor._redoButton.IsEnabled = false;
                layoutEditor._undoButton.IsEnabled = false;
                layoutEditor._eraseButton.IsEnabled = false;
                layoutEditor._fillButton.IsEnabled = false;

                // Detaching these handlers makes the canvas ignore clicks, drags and
                // double-clicks, so no fill or erase can start while editing is locked.
                layoutEditor._layoutControlPlate.CanvasMouseClick -= layoutEditor.PlateCanvasOnCanvasMouseClick;
                layoutEditor._layoutControlPlate.CanvasMouseDoubleClick -= layoutEditor.PlateCanvasOnCanvasMouseDoubleClick;
                layoutEditor._layoutControlPlate.CanvasMouseMove -= layoutEditor.PlateCanvasOnCanvasMouseMove;
                layoutEditor._layoutControlPlate.CanvasMouseUp -= layoutEditor.PlateCanvasOnCanvasMouseUp;
                layoutEditor._layoutControlPlate.CanvasMouseClickStart -= layoutEditor.PlateCanvasOnCanvasMouseClickStart;
                layoutEditor._layoutControlPlate.SetMainRectCursor(Cursors.Arrow);

                // Plates can no longer be reordered by dragging once editing is locked.
                layoutEditor._dataHub.DisableDragDrop(layoutEditor._plateListView);

                // Disabling the whole bottom bar locks the sample type list and the group controls
                // in a single step.
                layoutEditor._bottomBar.IsEnabled = false;
                // The multiple-plate tip is replaced by the warning about missing permissions to
                // edit the layout.
                NormeRex.Common.Desktop.Saam.SaamProvider.Remove(SaamProvider.MultiplePlateTipInformation);
                SaamProvider.DisplaySaam(SaamProvider.NoPermisionsForEditLayout,
                                         SaamMessageType.Warning,
                                         false,
                                         false,
                                         SaamProvider.NoPermisionsForEditLayout.Description,
                                         null);
                // The view model is told as well, so its own editing paths also stop.
                layoutEditor._dataHub.DisableEditing();
            }
        }

        /// <summary>
        /// Points the default style key at this type, so the control takes its template from the
        /// style defined for LayoutEditor.
        /// </summary>
        static LayoutEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LayoutEditor), new FrameworkPropertyMetadata(typeof (LayoutEditor)));
        }

        /// <summary>
        /// Every view model event is wired up before any template exists; the handlers that touch
        /// template parts depend on OnApplyTemplate having run first.
        /// </summary>
        public LayoutEditor()
        {
            //Data Hub
            _dataHub = new LayoutEditorViewModel();
            _dataHub.LayoutSet += DataHubOnLayoutCreated;
            _dataHub.PopulationChanged += DataHubOnPopulationLayoutCreated;
            _dataHub.PositionsCleared += DataHubOnLayoutCleared;
            _dataHub.CurrentContainerChanged += DataHubOnCurrentContainerChanged;
            _dataHub.SampleChanged += DataHubOnSelectedSamplesErased;
            _dataHub.LayoutChanged += DataHubOnAssayLayoutsChanged;
            _dataHub.ValidationResultsChanged += DataHubOnLayoutSaveValidation;
            _dataHub.AllContainersUsedChanged += DataHubOnLayoutCanSaveChecked;
            _dataHub.ContainerAdded += DataHubOnContainerAdded;
            _dataHub.UndoStateChanged += DataHubOnActionClicked;
            _dataHub.RedoStateChanged += DataHubOnActionClicked;
            _dataHub.HistoryCleared += DataHubOnActionsReseted;
            _dataHub.ActionRecorded += DataHubOnDoActionClicked;
            _dataHub.NumPositionsChanged += DataHubOnSampleTypeBarGenerated;
            _dataHub.SampleTypeSelected += DataHubOnSampleTypeFillSeted;
            _dataHub.PreviewUpdated += DataHubOnSettingsApplied;
            _dataHub.PreviewStarted += DataHubOnSettingsAppliedPreview;
            _dataHub.PreviewCommitted += DataHubOnSettingsCancelPreview;
            _dataHub.SampleTypesChanged += DataHubOnSampleTypeCollectionItemSourceGeted;
            _dataHub.ContainersChanged += DataHubOnContainerUiCollectionItemSourceGeted;
            _dataHub.ContainerRemoved += DataHubOnContainerUiRemoved;
            _dataHub.ContainerDuplicated += DataHubOnContainerDuplicated;
            _dataHub.SuggestedGroupChanged += DataHubOnGroupChanged;
            _dataHub.CurrentContainerUsedChanged += DataHubOnContainerAllUnusedChecked;
        }

        /// <summary>
        /// The order matters: parts are looked up and handlers attached, the help context and the
        /// fill window are set up, Init fills the lists, and only then is a false CanEditAndSave
        /// applied, because that step needs every part to exist already.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //Top bar & event bind

            _topBar = (UIElement)GetTemplateChild(ElementTopBarPanel);
            // Buttons are looked up by name inside the top bar, and the null checks below tolerate
            // a template that lacks any of them.
            _saveButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementSaveButton");
            _clearButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementClearButton");
            _addPlateButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementAddPlateButton");
            _removePlateButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementRemovePlateButton");
            _duplicatePlateButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementDuplicatePlateButton");
            _undoButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementUndoButton");
            _redoButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementRedoButton");
            _eraseButton = _topBar.GetFrameworkElementByName<RibbonToggleButton>("ElementEraseToggleButton");
            _fillButton = _topBar.GetFrameworkElementByName<RibbonToggleButton>("ElementFillToggleButton");
            _fillSettingsButton = _topBar.GetFrameworkElementByName<RibbonButton>("ElementFillSettingsButton");
            _plateRibbonBar = _topBar.GetFrameworkElementByName<RibbonBar>("ElementPlateRibbonBar");

            if (_fillButton != null)
            {
                _fillButton.Click += FillToggleButtonOnClick;
            }

            if (_eraseButton != null)
            {
                _eraseButton.Click += EraseToggleButtonOnClick;
            }

            if (_clearButton != null)
            {
                _clearButton.Click += ClearButtonOnClick;
            }

            if (_undoButton != null)
            {
                _undoButton.Click += UndoButtonOnClick;
            }

            if (_redoButton != null)
            {
                _redoButton.Click += RedoButtonOnClick;
            }

            if (_removePlateButton != null)
            {
                _removePlateButton.Click += RemovePlateOnButtonClick;
            }

            if (_addPlateButton != null)
            {
                _addPlateButton.Click += AddPlateOnButtonClick;
            }

            if (_duplicatePlateButton != null)
            {
                _duplicatePlateButton.Click += DuplicatePlateOnButtonClick;
            }

            if (_fillSettingsButton != null)
            {
                _fillSettingsButton.Click += FillSettingsOnButtonClick;
            }

            if (_saveButton != null)
            {
                _saveButton.Click += SaveOnButtonClick;
            }

            //Bottom bar & event bind
            _bottomBar = (UIElement)GetTemplateChild(ElementBottomBarPanel);
            _sampleTypeListView = _bottomBar.GetFrameworkElementByName<ListView>("ElementBottomSampleTypeListView");
            _sampleTypeLabel = _bottomBar.GetFrameworkElementByName<TextBlock>("ElementBottomGroupTextBlock");
            _groupUpDown = _bottomBar.GetFrameworkElementByName<UpDown>("ElementBottomGroupUpdown");

            if (_sampleTypeLabel != null)
            {
                _sampleTypeLabel.MouseDown += GroupTextBlockOnMouseDown;
            }

            if (_groupUpDown != null)
            {
                _groupUpDown.ValueChanged += GroupUpDownOnValueChanged;
            }

            if (_sampleTypeListView != null)
            {
                _sampleTypeListView.SelectionChanged += SampleTypeListViewOnSelectionChanged;
            }

            // These parts are cast directly, so a part of the wrong type throws here rather than
            // leaving the field null.
            _plateSplitter = (GridSplitter)GetTemplateChild(ElementContainerPlateSplitter);

            _layoutControlPlate = (LayoutCanvasControl)GetTemplateChild(ElementLayoutGrid);
            _plateListView = (ListView)GetTemplateChild(ElementPlateListView);
            _plateViewbox = (Viewbox)GetTemplateChild(ElementCanvasViewBox);
            _plateGrid = (Grid)GetTemplateChild(ElementPlateGrid);
            _mainSaam = (SaamHostControl)GetTemplateChild(ElementMainSaam);

            // Binds the message host so that SaamProvider messages shown later appear inside this
            // control; UnBindSaam releases it.
            SaamProvider.BindSaamHost(_mainSaam);

            // Help
            string helpFile = Path.Combine(NormeRexDesktopVariables.InstallationFolder, "Help", @"NormeRex Desktop User's Guide.chm");
            // The help file path is built from the installation folder, and the multiple-plate tip
            // later opens a topic from it.
            HelpContext.Instance.InjectContext(HelpContext.FromFile(helpFile));

            // Bind events

            if (_layoutControlPlate != null)
            {
                _layoutControlPlate.CanvasMouseClick += PlateCanvasOnCanvasMouseClick;
                _layoutControlPlate.CanvasMouseDoubleClick += PlateCanvasOnCanvasMouseDoubleClick;
                _layoutControlPlate.CanvasMouseMove += PlateCanvasOnCanvasMouseMove;
                _layoutControlPlate.CanvasMouseUp += PlateCanvasOnCanvasMouseUp;
                _layoutControlPlate.CanvasMouseClickStart += PlateCanvasOnCanvasMouseClickStart;
            }

            if (_plateListView != null)
            {
                _plateListView.SelectionChanged += PlatesListViewOnSelectionChanged;
                _plateListView.SizeChanged += PlatesListViewOnSizeChanged;
            }

            // Enable drag & drop on plate list view
            _dataHub.EnableDragDrop(_plateListView);

            // Construct window if not
            if (_fillSettingsWindow == null)
            {
                _fillSettingsWindow = new FillSettingsWindow(Window.GetWindow(this));
                _fillSettingsWindow.CancelClicked += FillSettingsWindowOnCancelClicked;
                _fillSettingsWindow.OkClicked += FillSettingsWindowOnOkClicked;
                _fillSettingsWindow.CurrentSettingsChanged += FillSettingsWindowOnCurrentSettingsChanged;
            }

            Init();

            // A false value set before the template existed had no parts to act on, so the change
            // is replayed here as a switch from true to false.
            if (!CanEditAndSave)
            {
                OnCanEditAndSavePropertyChange(this, new DependencyPropertyChangedEventArgs(CanEditAndSaveProperty, true, false));
            }
        }

        /// <summary>
        /// Re-enables the widgets that CompleteFill disabled while the dialog was open, and then
        /// ends the preview if the dialog had been opened for a selection.
        /// </summary>
        private void FillSettingsWindowOnCancelClicked(object sender, SelectionEventArgs eventArgs)
        {
            EnableEditionWidgets();
            if (eventArgs.IsSelectionMode)
            {
                _dataHub.EndPreview();
            }
        }

        /// <summary>
        /// Re-enables the same widgets as the cancel path; when a selection was previewed, this
        /// path calls CancelPreview.
        /// </summary>
        private void FillSettingsWindowOnOkClicked(object sender, SelectionEventArgs eventArgs)
        {
            EnableEditionWidgets();
            if (eventArgs.IsSelectionMode)
            {
                _dataHub.CancelPreview();
            }
        }

        /// <summary>
        /// In selection mode each change in the window is pushed to the view model and previewed at
        /// once on the canvas.
        /// </summary>
        private void FillSettingsWindowOnCurrentSettingsChanged(object sender, SelectionEventArgs settingsEventArgs)
        {
            if (settingsEventArgs.IsSelectionMode)
            {
                _dataHub.SetPreviewSettings(settingsEventArgs.Settings);
                _dataHub.RefreshPreview();
            }

            // The group up-down is brought in line with the group chosen in the window. Comparing
            // first avoids writing an equal value, because a write goes back to the window through
            // GroupUpDownOnValueChanged.
            if (_groupUpDown.Value != null)
            {
                // set Updown value
                if (_fillSettingsWindow.GetFillOptions().Group != (int) _groupUpDown.Value)
                {
                    _groupUpDown.Value = _fillSettingsWindow.GetFillOptions().Group;
                }
            }
        }

        #region Event Handlers

        // LAYOUT

        private void PlateCanvasOnCanvasMouseUp(object sender, CanvasMouseActionEventArgs canvasMouseActionEventArgs)
        {
            if (_isMouseLeftButtonDown)
            {
                if (_isMouseRightButtonDownCanvasDrag)
                {
                    _layoutControlPlate.RemoveArrow();
                    _layoutControlPlate.UnhighlightCell(_fillSrcPos);
                    _layoutControlPlate.UnhighlightCell(canvasMouseActionEventArgs.Position);

                    var sampleType = ((SampleTypeViewModel)_sampleTypeListView.SelectedItem).ToSampleType();
                    // skipSinglePosition is true here, so pressing and releasing on the same cell
                    // (for example 5 to 5) skips the selection dialog and goes straight to
                    // UpdatePreview.
                    CompleteFill(sampleType, canvasMouseActionEventArgs.Position, _fillSrcPos, true);
                }
                else
                {
                    _dataHub.CommitEraseChanges();
                }

                _isMouseLeftButtonDown = false;
                _fillSrcPos = -1;
                // Pairs with CaptureMainRectMouse in the click-start handler, so moves outside the
                // canvas during a drag are still received.
                _layoutControlPlate.ReleaseMainRectMouse();
            }
        }

        /// <summary>
        /// While the button is held, fill mode keeps the source cell highlighted and moves the
        /// highlight and the arrow to the cell under the pointer; erase mode passes each cell
        /// passed over to the view model.
        /// </summary>
        private void PlateCanvasOnCanvasMouseMove(object sender, CanvasMouseMoveEventArgs canvasMouseActionEventArgs)
        {
            if (_isMouseLeftButtonDown)
            {
                if (_isMouseRightButtonDownCanvasDrag)
                {
                    // The source cell is not unhighlighted when the pointer leaves it, so the
                    // start of the range stays marked for the whole drag.
                    if (_fillSrcPos != canvasMouseActionEventArgs.OldPosition)
                    {
                        _layoutControlPlate.UnhighlightCell(canvasMouseActionEventArgs.OldPosition);
                    }
                    _layoutControlPlate.HighlightCell(canvasMouseActionEventArgs.Position);
                    _layoutControlPlate.RemoveArrow();
                    _layoutControlPlate.AddArrow(_fillSrcPos, canvasMouseActionEventArgs.Position);
                }
                else
                {
                    _dataHub.SetSampleInfo(canvasMouseActionEventArgs.SampleInfo);
                }
            }
        }

        /// <summary>
        /// In fill mode a double-click on an empty container fills every position with the selected
        /// sample type, unless that type is the unused type.
        /// </summary>
        private void PlateCanvasOnCanvasMouseDoubleClick(object sender, CanvasMouseActionEventArgs canvasMouseActionEventArgs)
        {
            if (_isMouseRightButtonDownCanvasDrag)
            {
                _layoutControlPlate.UnhighlightCell(_fillSrcPos);
                _layoutControlPlate.ReleaseMainRectMouse();

                var sampleType = ((SampleTypeViewModel)_sampleTypeListView.SelectedItem).ToSampleType();
                if (_dataHub.IsCurrentContainerEmpty())
                {
                    if (sampleType.Id != LayoutDetails.UnusedType)
                    {
                        int newSize = 0;
                        // Index of the last position: on a plate 8 high and 12 wide this gives
                        // 8*12-1 = 95, so CompleteFill receives the range 0 to 95.
                        int defaultSize = _layoutControlPlate.Layout.LayoutDimensions.Height*
                                          _layoutControlPlate.Layout.LayoutDimensions.Width - 1;
                        // skipSinglePosition is false, so the selection dialog is shown whenever
                        // the fill window is in selection mode.
                        CompleteFill(sampleType, defaultSize, newSize, false);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a press by capturing the mouse and recording the source cell. Fill mode only
        /// highlights that cell; erase mode backs up the container first, so the later commit can
        /// be recorded as one change, and then erases the first cell.
        /// </summary>
        private void PlateCanvasOnCanvasMouseClickStart(object sender, CanvasMouseActionEventArgs canvasMouseActionEventArgs)
        {
            _layoutControlPlate.CaptureMainRectMouse();
            _fillSrcPos = canvasMouseActionEventArgs.Position;
            if (_isMouseRightButtonDownCanvasDrag)
            {
                _layoutControlPlate.HighlightCell(canvasMouseActionEventArgs.Position);
            }
            else
            {
                _dataHub.BackupContainerForErase();
                _dataHub.SetSampleInfo(canvasMouseActionEventArgs.SampleInfo);
            }
        }

        /// <summary>
        /// Only marks the button as down; the start cell is recorded in the click-start handler.
        /// </summary>
        private void PlateCanvasOnCanvasMouseClick(object sender, CanvasMouseActionEventArgs canvasMouseActionEventArgs)
        {
            _isMouseLeftButtonDown = true;
        }

        /// <summary>
        /// Validation does not save on its own here; its result comes back through
        /// ValidationResultsChanged to DataHubOnLayoutSaveValidation.
        /// </summary>
        private void SaveOnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.ValidateLayout();
        }

        private void AddPlateOnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.AddContainer();
        }

        private void RemovePlateOnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // A SelectedIndex of -1 is possible in principle, but this button is disabled whenever
            // nothing is selected.
            _dataHub.RemoveContainer(_plateListView.SelectedIndex);
        }

        private void DuplicatePlateOnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.DuplicateContainer(_plateListView.SelectedIndex);
        }

        private void ClearButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.ClearPositions();
        }

        private void RedoButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.Undo();
        }

        private void UndoButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _dataHub.Redo();
        }

        private void EraseToggleButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            EnableEraseMode();
        }

        private void FillToggleButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            EnableDrawMode();
        }

        private void FillSettingsOnButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _fillSettingsWindow.ShowSelectionDialog();
        }

        // BOTTOM BAR
        private void SampleTypeListViewOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (_sampleTypeListView.SelectedItem != null)
            {
                SampleTypeViewModel sampleType = (SampleTypeViewModel)_sampleTypeListView.SelectedItem;
               
                if (sampleType.Id != LayoutDetails.UnusedType)
                {
                    // The group is set before SelectSampleType, so the fill window already has the
                    // proposed group start when the view model reacts to the new type.
                    _groupUpDown.Value = _dataHub.GetHighestGroupNum(sampleType.Id) + 1;
                }
                _dataHub.SelectSampleType(sampleType.ToSampleType());
                if (sampleType.Id != LayoutDetails.UnusedType)
                {
                    _dataHub.UpdateCurrentContainerUsed();
                }
            }
        }

        /// <summary>
        /// Passes the up-down value to the fill window as the first group number; null becomes 1,
        /// and fractional values are truncated by the cast, so 2.9 becomes 2.
        /// </summary>
        private void GroupUpDownOnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            _fillSettingsWindow.SetGroupStart((int) ((double?) dependencyPropertyChangedEventArgs.NewValue ?? 1));
        }

        /// <summary>
        /// Double-clicking the group label resets the group number to 1.
        /// </summary>
        private void GroupTextBlockOnMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (mouseButtonEventArgs.ClickCount >= 2)
            {
                _groupUpDown.Value = 1;
            }
        }

        // PLATE BAR
        private void PlatesListViewOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (_plateListView.SelectedIndex >= 0)
            {
                _dataHub.SetCurrentContainer(_plateListView.SelectedIndex);
                _duplicatePlateButton.IsEnabled = CanEditAndSave;
                _removePlateButton.IsEnabled = _dataHub.GetContainersListIndex() > 1 && CanEditAndSave;
                var sampleType = (SampleTypeViewModel)_sampleTypeListView.SelectedItem;
                if (sampleType != null)
                {
                    if (sampleType.Id != LayoutDetails.UnusedType)
                    {
                        _groupUpDown.Value = _dataHub.GetHighestGroupNum(sampleType.Id) + 1;
                    }
                }
            }
            else
            {
                _removePlateButton.IsEnabled = false;
                _duplicatePlateButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// The new width is passed on so that the plate thumbnails match it, and it is stored in
        /// the registry, from where SetContainerPlateSplitter restores it the next time.
        /// </summary>
        private void PlatesListViewOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            _dataHub.SetContainersListColumnWidth((float) sizeChangedEventArgs.NewSize.Width);
            _dataHub.RefreshColumnWidths();
            RegistryHelper.SetRegistryValueEx(LayoutEditorRegistryKey, "ConainerListWidth",
                                                           sizeChangedEventArgs.NewSize.Width,
                                                           RegistryValueKind.DWord);
        }

        private void DataHubOnSampleTypeCollectionItemSourceGeted(object sender, SampleTypesEventArgs sampleTypeCollectionEventArgs)
        {
            _sampleTypeListView.ItemsSource = sampleTypeCollectionEventArgs.SampleTypeCollection;
        }

        private void DataHubOnContainerUiCollectionItemSourceGeted(object sender, ContainerUiEventArgs containerUiCollectionEventArgs)
        {
            _plateListView.ItemsSource = containerUiCollectionEventArgs.ContainerUiCollection;
        }

        /// <summary>
        /// Shows or hides the plate list area according to whether the population has multiple
        /// plates, and then lets the view model reset its state from that population.
        /// </summary>
        private void DataHubOnPopulationLayoutCreated(object sender, LayoutEditorPopulationEventArgs populationLayoutEventArgs)
        {
            LayoutEditorPopulation population = populationLayoutEventArgs.LayoutEditorPopulation;

            InitPlate(population.IsMultiple);
            _dataHub.ResetToDefault(population);
        }

        private void DataHubOnAssayLayoutsChanged(object sender, LayoutEventArgs layoutEventArgs)
        {
            SetValue(UserLayoutProperty, layoutEventArgs.Layout);
        }

        /// <summary>
        /// Handles a newly set layout: it is stored in UserLayout, the plate list is rebuilt with
        /// resizing, the ribbon is shown, multiple-plate layouts get a tip with a link to the help
        /// topic, and the sample types are refreshed last.
        /// </summary>
        private void DataHubOnLayoutCreated(object sender, LayoutEventArgs layoutEventArgs)
        {
            SetValue(UserLayoutProperty, layoutEventArgs.Layout);
            ResetPlateView(true, false, true, -1, true);
            _topBar.Visibility = Visibility.Visible;

            if (layoutEventArgs.Layout.IsMultiple)
            {
                NormeRex.Common.Desktop.Saam.SaamProvider.DisplaySaam(SaamProvider.MultiplePlateTipInformation,
                                                                      SaamMessageType.Information,
                                                                      true, true,
                                                                      "The numbering for each sample group on each and every plate should always start at 1. (When the data analysis is performed " +
                                                                      "the group numbering will be made contiguous across plates.) <a>More...</a>",
                                                                      null,
                                                                      (hyperlink) =>
                                                                      HelpContext.ShowTopic(
                                                                          "C_Desktop\\D_Editor\\Multiple Plate Group Numbering.htm",
                                                                          Window.GetWindow(this)));
            }
            _dataHub.RefreshSampleTypes();
        }

        /// <summary>
        /// Runs when the number of positions is known: the group up-down is capped at the maximum
        /// sample count, the first sample type is selected (which runs
        /// SampleTypeListViewOnSelectionChanged), the bottom bar is shown, and the canvas switches
        /// to erase mode.
        /// </summary>
        private void DataHubOnSampleTypeBarGenerated(object sender, MaxSampleCountEventArgs eventArgs)
        {
            _groupUpDown.MaxValue = eventArgs.MaxSampleCount;
            _sampleTypeListView.SelectedIndex = 0;
            _bottomBar.Visibility = Visibility.Visible;
            EnableEraseMode();
        }

        /// <summary>
        /// Selecting a sample type always switches to fill mode; for the unused type the fill
        /// window is told so and the group controls are hidden, because unused positions carry no
        /// group.
        /// </summary>
        private void DataHubOnSampleTypeFillSeted(object sender, SampleTypeEventArgs sampleTypeEventArgs)
        {
            _fillSettingsWindow.SetUnused(sampleTypeEventArgs.SampleType.Id == LayoutDetails.UnusedType);
            EnableDrawMode();
            EnableGroup(sampleTypeEventArgs.SampleType.Id != LayoutDetails.UnusedType);
        }

        /// <summary>
        /// The first plate is selected before the list is rebuilt, so the selection always points
        /// at a plate that still exists.
        /// </summary>
        private void DataHubOnContainerUiRemoved(object sender, EventArgs eventArgs)
        {
            _plateListView.SelectedIndex = 0;
            ResetPlateView(false, false, true, -1, true);
        }

        private void DataHubOnContainerDuplicated(object sender, EventArgs eventArgs)
        {
            ResetPlateView(false, false, true, -1, true);
        }

        /// <summary>
        /// After a clear, the current container is redrawn and reloaded, the group numbering starts
        /// at 1 again and fill mode is turned on.
        /// </summary>
        private void DataHubOnLayoutCleared(object sender, EventArgs eventArgs)
        {
            ResetPlateView(true, true);
            _groupUpDown.Value = 1;
            EnableDrawMode();
        }

        private void DataHubOnCurrentContainerChanged(object sender, EventArgs eventArgs)
        {
            ResetPlateView(true);
        }

        private void DataHubOnSelectedSamplesErased(object sender, SamplesChangedEventArgs samplesChangedEventArgs)
        {
            ResetPlateView(true, true, false, samplesChangedEventArgs.Container);
        }

        /// <summary>
        /// Second half of the save flow started by SaveOnButtonClick: any errors are listed one per
        /// line in an error message box and nothing is saved; an empty list raises
        /// SaveAndCloseClick for the host to save and close.
        /// </summary>
        private void DataHubOnLayoutSaveValidation(object sender, ValidationErrorsEventArgs layoutErrorsEventArgs)
        {
            if (layoutErrorsEventArgs.Errors.Count > 0)
            {
                var strBuilder = new StringBuilder();
                strBuilder.AppendLine("The layout cannot be saved because it is not valid:\n");
                foreach (var error in layoutErrorsEventArgs.Errors)
                {
                    strBuilder.AppendLine(error);
                }

                MessageBoxResult messageResult = MessageBox.Show(strBuilder.ToString(), "Layout Editor", MessageBoxButton.OK,
                                                                 MessageBoxImage.Error);
            }
            else
            {
                var eventArgs = new RoutedEventArgs {RoutedEvent = SaveAndCloseClickEvent};
                RaiseEvent(eventArgs);
            }
        }

        /// <summary>
        /// Save is enabled only while the view model reports that every container is used and
        /// editing is allowed.
        /// </summary>
        private void DataHubOnLayoutCanSaveChecked(object sender, FlagEventArgs boolEventArgs)
        {
            _saveButton.IsEnabled = boolEventArgs.Value && CanEditAndSave;
        }

        /// <summary>
        /// Pairs with the double-click fill: while the current container is not in use, a tip about
        /// double-clicking to fill the whole layout is shown, and it is removed once the container
        /// is used.
        /// </summary>
        private void DataHubOnContainerAllUnusedChecked(object sender, FlagEventArgs boolEventArgs)
        {
            if (boolEventArgs.Value)
            {
                SaamProvider.Remove(SaamProvider.FillAllUnusedSamples);
            }
            else
            {
                SaamProvider.DisplaySaam(SaamProvider.FillAllUnusedSamples,
                            SaamMessageType.Information, true, true,
                            "Double-click on a position to fill the whole layout with the selected sample type.",
                            null);
            }
        }

        private void DataHubOnGroupChanged(object sender, GroupEventArgs groupChangeEventArgs)
        {
            _groupUpDown.Value = groupChangeEventArgs.Group;
        }
        #endregion

        #region Data Bind
        /// <summary>
        /// The list is rebuilt first so that the index of the new container exists before it is
        /// selected.
        /// </summary>
        private void DataHubOnContainerAdded(object sender, ContainerEventArgs containerEventArgs)
        {
            ResetPlateView(false, false, true, -1, true);
            _plateListView.SelectedIndex = containerEventArgs.Container;
        }

        /// <summary>
        /// A newly recorded action only changes the enabled state of undo and redo; the canvas is
        /// already up to date.
        /// </summary>
        private void DataHubOnDoActionClicked(object sender, UndoRedoEventArgs undoRedoEventArgs)
        {
            RefreshUndoRedoButton(undoRedoEventArgs);
        }

        /// <summary>
        /// After an undo or redo, the refresh depends on the type of action reverted. A cleared
        /// plate redraws and reloads that container, a reset or a removed plate rebuilds the list
        /// with resizing, and an added or duplicated plate rebuilds it without resizing; for other
        /// action types only the buttons are updated.
        /// </summary>
        private void DataHubOnActionClicked(object sender, UndoRedoEventArgs undoRedoEventArgs)
        {
            if (undoRedoEventArgs.ActionType == typeof (ClearPlateAction))
            {
                ResetPlateView(true, true, false, undoRedoEventArgs.Container);
            }
            else if (undoRedoEventArgs.ActionType == typeof (ResetAction))
            {
                ResetPlateView(false, false, true, -1, true);
            }
            else if (undoRedoEventArgs.ActionType == typeof(AddPlateAction))
            {
                ResetPlateView(false, false, true);
            }
            else if (undoRedoEventArgs.ActionType == typeof(DuplicatePlateAction))
            {
                ResetPlateView(false, false, true);
            }
            else if(undoRedoEventArgs.ActionType == typeof(RemovePlateAction))
            {
                ResetPlateView(false, false, true, -1, true);
            }

            RefreshUndoRedoButton(undoRedoEventArgs);
        }

        /// <summary>
        /// History can be cleared from OnUserLayoutChanged before OnApplyTemplate has fetched the
        /// buttons, and the null checks let this handler run at that point.
        /// </summary>
        private void DataHubOnActionsReseted(object sender, UndoRedoEventArgs undoRedoEventArgs)
        {
            if (_redoButton != null)
            {
                if (_undoButton != null)
                {
                    RefreshUndoRedoButton(undoRedoEventArgs);
                }
            }
        }

        /// <summary>
        /// Runs when the view model raises PreviewCommitted: the current container is redrawn and
        /// reloaded from the view model's data.
        /// </summary>
        private void DataHubOnSettingsCancelPreview(object sender, EventArgs eventArgs)
        {
            ResetPlateView(true, true, false, _dataHub.GetCurrentContainer());
        }

        /// <summary>
        /// Both preview events carry the container that changed, and that container is redrawn and
        /// reloaded.
        /// </summary>
        private void DataHubOnSettingsAppliedPreview(object sender, SamplesChangedEventArgs samplesChangedEventArgs)
        {
            ResetPlateView(true, true, false, samplesChangedEventArgs.Container);
        }

        private void DataHubOnSettingsApplied(object sender, SamplesChangedEventArgs eventArgs)
        {
            ResetPlateView(true, true, false, eventArgs.Container);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the message host that OnApplyTemplate bound through SaamProvider.BindSaamHost.
        /// </summary>
        public void UnBindSaam()
        {
            NormeRex.Common.Desktop.Saam.SaamProvider.UnBindSaamHost(_mainSaam);
        }

        /// <summary>
        /// The flag is set to true first because EnableEraseMode only acts when it is true; this
        /// forces the full switch to erase mode, which unchecks fill, disables fill settings and
        /// sets the erase cursor.
        /// </summary>
        private void Init()
        {
            // Init values
            _isMouseRightButtonDownCanvasDrag = true;
            EnableEraseMode();

            if (_sampleTypeListView != null)
            {
                // These Notify calls make the view model raise the events whose handlers set the
                // ItemsSource of the two lists.
                _dataHub.NotifySampleTypes();
            }

            if (_plateListView != null)
            {
                _dataHub.NotifyContainersChanged();
                // The dragged plate is anchored at its centre under the pointer.
                GongSolutions.Wpf.DragDrop.DragDrop.SetDragMouseAnchorPoint(_plateListView, new Point(0.5, 0.5));
            }
        }

        /// <summary>
        /// Multiple-plate layouts show the plate ribbon, the list and the splitter, and put the
        /// canvas in the third grid column; single-plate layouts collapse all of them and let the
        /// canvas span all three columns.
        /// </summary>
        private void InitPlate(bool multipleVisibility)
        {
            if (multipleVisibility)
            {
                _plateRibbonBar.Visibility = Visibility.Visible;
                _plateListView.Visibility = Visibility.Visible;
                _plateSplitter.Visibility = Visibility.Visible;
                _plateViewbox.SetValue(Grid.ColumnProperty, 2);
                _plateViewbox.SetValue(Grid.ColumnSpanProperty, 1);
                SetContainerPlateSplitter();
            }
            else
            {
                _plateRibbonBar.Visibility = Visibility.Collapsed;
                _plateListView.Visibility = Visibility.Collapsed;
                _plateSplitter.Visibility = Visibility.Collapsed;
                _plateViewbox.SetValue(Grid.ColumnProperty, 0);
                _plateViewbox.SetValue(Grid.ColumnSpanProperty, 3);
            }
        }

        /// <summary>
        /// Restores the plate list width from the registry, or stores and uses 216 when no value is
        /// saved yet, and then converts that pixel width into star units for the first and third
        /// grid columns.
        /// </summary>
        private void SetContainerPlateSplitter()
        {
            int? storedWidth = (int?) RegistryHelper.GetRegistryValueEx(LayoutEditorRegistryKey, "ConainerListWidth", null);
            double containerListWidth;
            if (!storedWidth.HasValue)
            {
                containerListWidth = 216 /*default value*/;
                RegistryHelper.SetRegistryValueEx(LayoutEditorRegistryKey, "ConainerListWidth",
                                                               containerListWidth, RegistryValueKind.DWord);
            }
            else
            {
                containerListWidth = storedWidth.Value;
            }

            _dataHub.SetContainersListColumnWidth((float) containerListWidth);

            ColumnDefinition columnDefinitionFirst = _plateGrid.ColumnDefinitions[0];
            ColumnDefinition columnDefinitionSecond = _plateGrid.ColumnDefinitions[1];
            ColumnDefinition columnDefinitionThird = _plateGrid.ColumnDefinitions[2];
            // The third column's star value is set to the grid's current pixel width before the
            // totals are taken.
            columnDefinitionThird.Width = new GridLength(_plateGrid.ActualWidth, GridUnitType.Star);

            double totalWidthStar = columnDefinitionThird.Width.Value + columnDefinitionFirst.Width.Value;
            double actualWidthStar = columnDefinitionThird.ActualWidth + columnDefinitionFirst.ActualWidth;

            // Pixels are scaled to stars by the ratio of total star units to total actual pixels.
            // For example, a first column of 1*, a third column set to 1000* and actual widths
            // summing to 1000 px give 216*1001/1000 = 216.216* for the first column and 784.784*
            // for the third, about 216 px out of the 1000.
            double dblSubstractFirst = containerListWidth*
                                       totalWidthStar/actualWidthStar;

            columnDefinitionThird.Width = new GridLength(totalWidthStar - dblSubstractFirst, GridUnitType.Star);
            columnDefinitionFirst.Width = new GridLength(dblSubstractFirst, GridUnitType.Star);
        }

        /// <summary>
        /// Applies a fill between oldPos and newPos with the given sample type, using the options
        /// from the fill settings window. The range is either handed to the selection dialog as a
        /// pending preview or applied at once through UpdatePreview.
        /// </summary>
        private void CompleteFill(SampleType sampleTypeParameter, int newPos, int oldPos, bool skipSinglePosition)
        {
            _dataHub.SetPreviewSettings(_fillSettingsWindow.GetFillOptions());
            _dataHub.SetSwapPositions(oldPos, newPos);
            _dataHub.SelectSampleType(sampleTypeParameter);
            // A range longer than one cell, or any call with skipSinglePosition false, may open
            // the dialog; a one-cell drag from the mouse-up handler never does.
            if (oldPos != newPos || !skipSinglePosition)
            {
                if (_fillSettingsWindow.IsSelectionMode())
                {
                    // In selection mode the fill is only previewed, and the list, canvas and
                    // ribbon stay disabled until the dialog's OK or Cancel calls
                    // EnableEditionWidgets.
                    _dataHub.BeginPreview();
                    _dataHub.RefreshPreview();

                    _plateListView.IsEnabled = false;
                    _layoutControlPlate.IsEnabled = false;
                    _layoutControlPlate.IsEnabled = false;
                    _topBar.IsEnabled = false;

                    // The window is given the row width of the layout and is told whether the
                    // unused type is being filled, and is then placed next to the selected range
                    // within its maximum size.
                    _fillSettingsWindow.ShowForRange(oldPos, newPos, UserLayout.Width,
                                                     sampleTypeParameter.Id == LayoutDetails.UnusedType);
                    Point pos = _layoutControlPlate.GetDialogPosition(oldPos, newPos,
                                                                      _fillSettingsWindow.WindowMaxWidth,
                                                                      _fillSettingsWindow.WindowMaxHeight);
                    _fillSettingsWindow.Top = pos.Y;
                    _fillSettingsWindow.Left = pos.X;
                    // Returning here leaves the fill pending in the preview; UpdatePreview is not
                    // called on this path.
                    return;
                }
            }

            _dataHub.UpdatePreview();
        }

        /// <summary>
        /// Both buttons also require CanEditAndSave, so undo and redo stay disabled in read-only
        /// mode whatever the history holds.
        /// </summary>
        private void RefreshUndoRedoButton(UndoRedoEventArgs undoRedoEventArgs)
        {
            _redoButton.IsEnabled = undoRedoEventArgs.IsRedoEnable && CanEditAndSave;
            _undoButton.IsEnabled = undoRedoEventArgs.IsUndoEnable && CanEditAndSave;
        }

        /// <summary>
        /// The erase toggle is always checked, so clicking an already checked toggle leaves it
        /// checked; the rest runs only when switching from fill mode. It disables fill settings and
        /// changes the cursor.
        /// </summary>
        private void EnableEraseMode()
        {
            _eraseButton.IsChecked = true;
            if (_isMouseRightButtonDownCanvasDrag)
            {
                _fillButton.IsChecked = false;
                _fillSettingsButton.IsEnabled = false;
                _isMouseRightButtonDownCanvasDrag = false;
                SetCursorType();
            }
        }

        /// <summary>
        /// The mirror of EnableEraseMode: the fill toggle stays checked, and on a real switch fill
        /// settings are enabled only if editing is allowed and the paint cursor is set.
        /// </summary>
        private void EnableDrawMode()
        {
            _fillButton.IsChecked = true;
            if (!_isMouseRightButtonDownCanvasDrag)
            {
                _eraseButton.IsChecked = false;
                _fillSettingsButton.IsEnabled = CanEditAndSave;
                _isMouseRightButtonDownCanvasDrag = true;
                SetCursorType();
            }
        }

        /// <summary>
        /// Undoes the disabling done in CompleteFill; the null checks allow a call before the
        /// template is applied.
        /// </summary>
        private void EnableEditionWidgets()
        {
            if (_plateListView != null)
            {
                _plateListView.IsEnabled = true;
            }
            if (_layoutControlPlate != null)
            {
                _layoutControlPlate.IsEnabled = true;
            }
            if (_topBar != null)
            {
                _topBar.IsEnabled = true;
            }
        }

        /// <summary>
        /// Both cursors are loaded from application resources the first time either one is missing;
        /// a resource that cannot be found leaves its cursor null, and loading is tried again on
        /// the next call.
        /// </summary>
        private void SetCursorType()
        {
            if (_cursorErase == null || _cursorPaint == null)
            {
                StreamResourceInfo sriErase = Application.GetResourceStream(new Uri(@"pack://application:,,,/NormeRex.Common.Desktop;component/assets/cursors/erase.cur"));
                StreamResourceInfo sriPaint = Application.GetResourceStream(new Uri(@"pack://application:,,,/NormeRex.Common.Desktop;component/assets/cursors/paint.cur"));

                if (sriErase != null)
                {
                    _cursorErase = new Cursor(sriErase.Stream);
                }
                if (sriPaint != null)
                {
                    _cursorPaint = new Cursor(sriPaint.Stream);
                }
            }

            // Draw
            _layoutControlPlate.SetMainRectCursor(!_isMouseRightButtonDownCanvasDrag ? _cursorErase : _cursorPaint);
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the space of the group controls, so the bottom bar
        /// does not shift when they disappear.
        /// </summary>
        private void EnableGroup(bool enable)
        {
            _sampleTypeLabel.Visibility = enable ? Visibility.Visible : Visibility.Hidden;
            _groupUpDown.Visibility = enable ? Visibility.Visible : Visibility.Hidden;
        }

        // Refresh
        private void ResetPlateView(bool refreshCurrentContainer = false, bool clearPlate = false, bool addPlate = false,
                                    int cloneContainer = -1, bool resize = false)
        {
            bool extraTask = true;
            if (addPlate)
            {
                Resize(resize);
            }
            else
            {
                if (clearPlate)
                {
                    RedrawContainer(cloneContainer);
                }
                if (refreshCurrentContainer)
                {
                    RefreshCurrentContainer();
                }

                extraTask = false;
            }
            // For example, ResetPlateView(true, false, true) on a single-plate layout runs Resize
            // and then reloads the canvas; with several plates this step is skipped and the canvas
            // is left as it is here.
            if (extraTask)
            {
                if (!_dataHub.HasMultiplePlates())
                {
                    if (refreshCurrentContainer)
                    {
                        RefreshCurrentContainer();
                    }
                }
            }
            _dataHub.UpdateAllContainersUsed();

            if (_sampleTypeListView.SelectedItem != null)
            {
                if (((SampleTypeViewModel) _sampleTypeListView.SelectedItem).Id != LayoutDetails.UnusedType)
                {
                    _dataHub.UpdateCurrentContainerUsed();
                }
            }
        }

        /// <summary>
        /// Rebuild the containers list, optionally refreshing its size first
        /// </summary>
        private void Resize(bool resize)
        {
            // With several plates the selected index is saved before the list is rebuilt and the
            // settings are applied to each container of UserLayout. Afterwards the saved index is
            // restored, or 0 if nothing was selected, but only when the list has items; a
            // single-plate layout just selects index 0.
            if (resize)
            {
                _dataHub.RefreshContainersList();
            }

            if (_dataHub.HasMultiplePlates())
            {
                int selectedIndex = _plateListView.SelectedIndex;
                _dataHub.ResetContainersList();
                for (int i = 0; i < UserLayout.Containers.Count; i++)
                {
                    _dataHub.ApplyCurveSettings(UserLayout, i);
                }
                if (_plateListView.Items.Count > 0)
                {
                    _plateListView.SelectedIndex = selectedIndex == -1 ? 0 : selectedIndex;
                }
            }
            else
            {
                _plateListView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Redraw a container of the list at the current list width
        /// </summary>
        /// <param name="containerId"></param>
        private void RedrawContainer(int containerId = -1)
        {
            // -1 stands for the current container. The redraw only happens with several plates
            // while GetContainersListIndex() is above 0, and the null-conditional call skips an
            // index for which no item is returned.
            containerId = containerId == -1 ? _dataHub.GetCurrentContainer() : containerId;
            if (_dataHub.HasMultiplePlates())
            {
                if (_dataHub.GetContainersListIndex() > 0)
                {
                    // The item is redrawn at the list's current pixel width, so its thumbnail
                    // matches the list column.
                    _dataHub.GetContainerItem(containerId)?.Redraw((int) _plateListView.ActualWidth);
                }
            }
        }

        /// <summary>
        /// Update the current layout's container
        /// </summary>
        private void RefreshCurrentContainer()
        {
            // A new LayoutSnapshot of the current container is assigned to the canvas each time;
            // nothing happens while UserLayout is null.
            if (UserLayout != null)
            {
                int currentContainerId = _dataHub.GetCurrentContainer();
                _layoutControlPlate.Layout = new LayoutSnapshot(UserLayout, currentContainerId);
            }
        }
        #endregion
    }
}
