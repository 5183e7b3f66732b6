/*
 * Shows the position expression strings of a set of field containers in a grid and writes the
 * user's edits back into those containers. Most dependency properties re-render the grid and
 * rebuild the plate combo box through their change callbacks. UsePlexContainers only relabels the
 * combo description. OnApplyTemplate finds the template parts, then wires grid edits into
 * Containers and on to the DataChanged event. The all-plates checkbox and the plate combo box
 * decide which container index is rendered. Their handlers call SaveCellsInEditState before
 * switching, so pending edits land in the plate that was on screen.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid.LayoutGridControls;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using Syncfusion.Windows.Controls.Grid;
using NormeRex.Common;

#endregion

namespace NormeRex.Desktop.LayoutGrid;

[TemplatePart(Name = "GridViewControl", Type = typeof(GridControl))]
public class PositionExpressionPlateControl : Control, IGridControl
{
    #region Fields
    /// <summary>
    /// Taken from the template part named GridControl in OnApplyTemplate, and null before that;
    /// UpdateGridCells returns early while it is null.
    /// </summary>
    private ILayoutVisual _gridControl;
    private Panel PlateTabPlateSelectionPanel;
    private Panel PlateTabInnerPlateSelectionPanel;
    private CheckBox _enableAllPlatesModeCheckBox;
    private ComboBox _plateTabPlateComboBox;
    private TextBlock _plateTabPlateComboBoxDescription;
    /// <summary>
    /// Zero-based position in the combo box, not a container index; GetSelectedMatrixIndex adds 1
    /// because the combo lists containers starting at 1.
    /// </summary>
    private int _selectedPlateIndex;
    private NotificationPanel _tipBox;
    private TextBlock _textBlockTip;
    /// <summary>
    /// Set by the IsAllPlatesMode setter while it pushes the value into the checkbox, so
    /// OnPlateTabCheckBoxChanged ignores the Checked/Unchecked event this raises.
    /// </summary>
    private bool _preventEnableAllPlatesModeCheckBoxChanged;
    /// <summary>
    /// Passed by reference into the combo box's UpdateItemControlCollection together with
    /// _selectedPlateIndex; while true, OnPlateTabPlateComboSelectionChanged returns without saving
    /// or redrawing.
    /// </summary>
    private bool _preventItemControlSelectionChanged;
    #endregion

    #region Properties
    /// <summary>
    /// Constant 0; ResetPlatesToDefault uses it as the inner index into the selected container.
    /// </summary>
    private int SelectedMatrixIndex => 0;

    public static readonly DependencyProperty IsMultiplePlateViewProperty = DependencyProperty.Register(nameof(IsMultiplePlateView), typeof(bool), typeof(PositionExpressionPlateControl), new PropertyMetadata(false, OnIsMultiplePlateViewChanged));
    /// <summary>
    /// Leaving multi-plate view trims the containers. For example, three containers become one,
    /// leaving only the first.
    /// </summary>
    private static void OnIsMultiplePlateViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var c = (PositionExpressionPlateControl)d;
        if (!c.IsMultiplePlateView && c.Containers is not null && c.Containers.Count > 1)
        {
            // If switching to single plate view and there are multiple containers,
            // keep only the first container
            c.Containers.RemoveRange(1, c.Containers.Count - 1);
            // With Count now 1, the rebuilt combo holds a single entry with index 0.
            c.UpdateItemControlCollection();
        }
        // Refreshes the grid and shows or hides the plate selection panel for the new mode.
        OnNameChanged(c);
    }
    public bool IsMultiplePlateView
    {
        get => (bool)GetValue(IsMultiplePlateViewProperty);
        set => SetValue(IsMultiplePlateViewProperty, value);
    }

    public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
        nameof(Layout), typeof(global::NormeRex.Data.Layout.LayoutDetails.Layout), typeof(PositionExpressionPlateControl),
        new PropertyMetadata(null, OnLayoutPropertyChanged));

    /// <summary>
    /// The grid is redrawn only after the template is applied; the combo rebuild needs Layout as
    /// well, because UpdateItemControlCollection returns early without it.
    /// </summary>
    private static void OnLayoutPropertyChanged(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var c = (PositionExpressionPlateControl)d;
        if (c._gridControl is not null)
        {
            c.UpdateGridCells();
        }
        c.UpdateItemControlCollection();
    }

    public global::NormeRex.Data.Layout.LayoutDetails.Layout Layout
    {
        get => (global::NormeRex.Data.Layout.LayoutDetails.Layout)GetValue(LayoutProperty);
        set => SetValue(LayoutProperty, value);
    }

    public static readonly DependencyProperty ContainersProperty = DependencyProperty.Register(
        nameof(Containers), typeof(FieldContainers), typeof(PositionExpressionPlateControl),
        new PropertyMetadata(null, OnContainersPropertyChanged));
    /// <summary>
    /// The combo entries depend on Containers.Count, so they are rebuilt before the grid and panels
    /// are refreshed.
    /// </summary>
    private static void OnContainersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var c = (PositionExpressionPlateControl)d;
        c.UpdateItemControlCollection();
        OnNameChanged(c);
    }
    public FieldContainers Containers
    {
        get => (FieldContainers)GetValue(ContainersProperty);
        set => SetValue(ContainersProperty, value);
    }

    public static readonly DependencyProperty UsePlexContainersProperty = DependencyProperty.Register(
        nameof(UsePlexContainers), typeof(bool), typeof(PositionExpressionPlateControl),
        new PropertyMetadata(false, OnUsePlexContainersChanged));

    /// <summary>
    /// Only the combo description label follows later changes; the tip text and checkbox content
    /// are set once in OnApplyTemplate.
    /// </summary>
    private static void OnUsePlexContainersChanged(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs args)
    {
        var d = (PositionExpressionPlateControl)dependencyObject;
        if (d._plateTabPlateComboBoxDescription is not null)
        {
            d._plateTabPlateComboBoxDescription.Text = $"{ContainerNamingHelper.GetContainerName(d.UsePlexContainers)}: ";
        }
    }
    public bool UsePlexContainers
    {
        get => (bool)GetValue(UsePlexContainersProperty);
        set => SetValue(UsePlexContainersProperty, value);
    }

    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
        nameof(IsReadOnly), typeof(bool), typeof(PositionExpressionPlateControl),
        new PropertyMetadata(false, PropertyChangedCallback));

    /// <summary>
    /// Re-rendering makes CreateStyle pick up the new IsReadOnly value; the grid's IsEnabled is set
    /// only in OnApplyTemplate.
    /// </summary>
    private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        OnNameChanged((PositionExpressionPlateControl)d);
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }


    /// <summary>
    /// Raised after cell edits are written into Containers and after ResetPlatesToDefault.
    /// </summary>
    private EventHandler? _dataChanged;

    public event EventHandler? DataChanged
    {
        add => _dataChanged += value;
        remove => _dataChanged -= value;
    }
    private void OnDataChanged() => _dataChanged?.Invoke(this, EventArgs.Empty);

    #region IsAllPlatesMode
    /// <summary>
    /// Starts true, so the first render shows container 0 and the inner plate selection is
    /// collapsed.
    /// </summary>
    private bool _isAllPlatesMode = true;

    /// <summary>
    /// Grid in plate tab will disable or enable based current mode of view plate defined
    /// </summary>
    public bool IsAllPlatesMode
    {
        get => _isAllPlatesMode;
        // The checkbox is updated under the guard flag so its handler does not re-enter. Panels,
        // tip box and grid are not refreshed here; OnPlateTabCheckBoxChanged does that after
        // calling this setter.
        set
        {
            _preventEnableAllPlatesModeCheckBoxChanged = true;
            if (_enableAllPlatesModeCheckBox is not null)
            {
                _enableAllPlatesModeCheckBox.IsChecked = value;
            }
            _preventEnableAllPlatesModeCheckBoxChanged = false;
            _isAllPlatesMode = value;
        }
    }
    #endregion
    #endregion

    static PositionExpressionPlateControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PositionExpressionPlateControl), new FrameworkPropertyMetadata(typeof(PositionExpressionPlateControl)));
    }

    public PositionExpressionPlateControl()
    {
        // just to be sure. The tooltip control has the style of several hundred pixels with a shadow, we want to keep this invisible
        ToolTip = new ToolTip {Visibility = Visibility.Collapsed};
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // When the template is applied again, the old grid's handlers are detached and it is
        // disposed before the new part is taken.
        if (_gridControl is not null)
        {
            _gridControl.CellsDataChanged -= GridControlCellsDataChanged;
            _gridControl.SelectionChanged -= GridControlSelectionChanged;
            _gridControl.Dispose();
        }
        _gridControl = GetTemplateChild("GridControl") as ILayoutVisual;
        if (_gridControl is not null)
        {
            // Grid cells are formatted and validated as expression strings.
            _gridControl.CellValueConverter = new StringCellValidatorFormatter(StringMatrixFormattingType.Expression.AsArray());
            _gridControl.TooltipProvider = new PositionExpressionTooltipProvider();
            // set up the tooltip to show constant matrix source at position
            UpdateGridCells();
            // we never show the edit boxes when the grid is readonly
            _gridControl.IsEnabled = !IsReadOnly;
            // we definitely want to use pixel scrolling because of the small size of the grid
            _gridControl.HorizontalPixelScroll = true;
            _gridControl.VerticalPixelScroll = true;
            _gridControl.AllowDragColumns = false;

            // The handlers are attached only after the initial UpdateGridCells call.
            _gridControl.CellsDataChanged += GridControlCellsDataChanged;
            _gridControl.SelectionChanged += GridControlSelectionChanged;


        }
        _tipBox = GetTemplateChild("TipBox") as NotificationPanel;
        _textBlockTip = GetTemplateChild("TipBoxText") as TextBlock;
        if (_textBlockTip is not null)
        {
            _textBlockTip.Text = $"Specify the configuration for each {ContainerNamingHelper.GetContainerName(UsePlexContainers).ToLower()}.";
        }
        // Shows the tip box only when each plate is configured separately.
        FillTipBox();
        PlateTabPlateSelectionPanel = GetTemplateChild("PlateTabPlateSelectionPanel") as Panel;
        if (PlateTabPlateSelectionPanel is not null)
        {
            PlateTabPlateSelectionPanel.Visibility = IsMultiplePlateView ? Visibility.Visible : Visibility.Collapsed;
        }
        PlateTabInnerPlateSelectionPanel = GetTemplateChild("PlateTabInnerPlateSelectionPanel") as Panel;

        if (PlateTabInnerPlateSelectionPanel is not null)
        {
            // The inner combo area is hidden in all-plates mode, because container 0 is then
            // always shown.
            PlateTabInnerPlateSelectionPanel.Visibility = IsAllPlatesMode ? Visibility.Collapsed : Visibility.Visible;
        }

        // unregister combo box event handler if any, we don't want it to be called while we update combo box content
        if (_plateTabPlateComboBox is not null)
        {
            _plateTabPlateComboBox.SelectionChanged -= OnPlateTabPlateComboSelectionChanged;
        }
        _plateTabPlateComboBox = GetTemplateChild("PlateTabPlateSelectionCombo") as ComboBox;
        if (_plateTabPlateComboBox is not null)
        {
            _plateTabPlateComboBox.SelectionChanged += OnPlateTabPlateComboSelectionChanged;
        }
        // unregister checkbox event handler if any, we don't want it to be called while we update checkbox ui content
        if (_enableAllPlatesModeCheckBox is not null)
        {
            _enableAllPlatesModeCheckBox.Checked -= OnPlateTabCheckBoxChanged;
            _enableAllPlatesModeCheckBox.Unchecked -= OnPlateTabCheckBoxChanged;
        }

        _enableAllPlatesModeCheckBox = GetTemplateChild("PlateTabCheckBox") as CheckBox;

        if (_enableAllPlatesModeCheckBox is not null)
        {
            // IsChecked is set before the handlers are attached, so this initial value raises no
            // handler call.
            _enableAllPlatesModeCheckBox.IsChecked = IsAllPlatesMode;
            _enableAllPlatesModeCheckBox.Content = $"Apply the same configuration to all {ContainerNamingHelper.GetContainerName(UsePlexContainers).ToLower()}s.";
            _enableAllPlatesModeCheckBox.Checked += OnPlateTabCheckBoxChanged;
            _enableAllPlatesModeCheckBox.Unchecked += OnPlateTabCheckBoxChanged;
        }
        // Runs once the combo box is found; before that, UpdateItemControlCollection returns
        // early.
        UpdateItemControlCollection();
        _plateTabPlateComboBoxDescription = GetTemplateChild("PlateTabComboboxDescription") as TextBlock;
        if (_plateTabPlateComboBoxDescription is not null)
        {
            _plateTabPlateComboBoxDescription.Text = $"{ContainerNamingHelper.GetContainerName(UsePlexContainers)}: ";
        }
    }

    /// <summary>
    /// Rebuilt on every render, so IsReadOnly is read at render time.
    /// </summary>
    private LayoutGridStyle CreateStyle()
    {
        return new LayoutGridStyle
        {
            IsReadOnly = IsReadOnly,
            ColorContentCells = true,
            LayoutGridMode = LayoutGridMode.Grid
        };
    }



    #region Plate management
    private void OnPlateTabCheckBoxChanged(object sender, RoutedEventArgs e)
    {
        if (_preventEnableAllPlatesModeCheckBoxChanged)
        {
            return;
        }
        // Pending edits are committed while the old plate is still displayed, before the matrix
        // index changes.
        SaveCellsInEditState();
        // when we select the all_plates option then we always want to open it at the
        // default plate (plate 0) when selecting the all plates_ plate option
        IsAllPlatesMode = _enableAllPlatesModeCheckBox.IsChecked ?? false;
        if (_plateTabPlateComboBox is not null)
        {
            // If this changes the selection, the combo handler sets _selectedPlateIndex to 0 and
            // redraws once before the redraw below.
            _plateTabPlateComboBox.SelectedIndex = 0;
        }
        UpdatePlateSelectionVisibility();
        FillTipBox();
        UpdateGridCells();
    }

    /// <summary>
    /// Reset all the wells to default
    /// </summary>
    public void ResetPlatesToDefault()
    {
        // Targets the container from GetSelectedMatrixIndex, for example index 0 in all-plates
        // mode, or index 3 when the third combo entry is picked. Point 0 of every position in its
        // first matrix is set to "x", and listeners are then notified.
        Containers[GetSelectedMatrixIndex()][SelectedMatrixIndex].AsEnumerable().ForEach(position =>
        {
            position[0] = new Point1D<string>("x");
        });
        OnDataChanged();
        UpdateGridCells();
    }

    /// <summary>
    /// Refreshes the grid and the plate selection visibility
    /// </summary>
    private static void OnNameChanged(PositionExpressionPlateControl c)
    {
        if (c._gridControl is not null)
        {
            c.UpdateGridCells();
        }
        c.UpdatePlateSelectionVisibility();
    }
    /// <summary>
    /// Commits edits to the previous plate, then stores the new combo position and redraws.
    /// </summary>
    private void OnPlateTabPlateComboSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_preventItemControlSelectionChanged)
        {
            return;
        }
        SaveCellsInEditState();
        _selectedPlateIndex = _plateTabPlateComboBox?.SelectedIndex ?? 0;
        UpdateGridCells();
    }
    private void FillTipBox()
    {
        if (_tipBox is not null)
        {
            _tipBox.Visibility = IsAllPlatesMode ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// The inner panel is only updated when the outer panel exists; each visibility is derived from
    /// IsMultiplePlateView and IsAllPlatesMode.
    /// </summary>
    private void UpdatePlateSelectionVisibility()
    {
        if (PlateTabPlateSelectionPanel is null)
        {
            return;
        }
        PlateTabPlateSelectionPanel.Visibility = IsMultiplePlateView ? Visibility.Visible : Visibility.Collapsed;
        if (PlateTabInnerPlateSelectionPanel is null)
        {
            return;
        }
        PlateTabInnerPlateSelectionPanel.Visibility = IsAllPlatesMode ? Visibility.Collapsed : Visibility.Visible;
    }
    #endregion
    #region updating grid UI
    /// <summary>
    /// Updates the grid UI
    /// </summary>
    private void UpdateGridCells()
    {
        // Nothing is drawn until the template, Containers and Layout are all present.
        if (_gridControl is null || Containers == null || Layout == null)
        {
            return;
        }

        // The grid is cleared and rebuilt from scratch on every update.
        _gridControl.Reset();

        var gridStyle = CreateStyle();

        var matrixIndex = GetSelectedMatrixIndex();
        // The layout's leading container and its coloring follow the same matrix index as the
        // data.
        var layout = GetLayout(matrixIndex);

        var matrices = new LayoutVisualDataSelector<double>(Containers)
            .SelectData(matrixIndex).ToArray();

        // Width and height come from the layout returned by GetLayout for the displayed container.
        var gridContentSize = new LayoutGridManagement.Models.GridContentSize(
            1,
            layout.Width,
            layout.Height,
            Containers.NumPositions,
            1,
            1);

        var styleProvider = new CommonDataStyleProvider(layout.GetColoringSchema(matrixIndex));

        var rendererFactory = new LayoutRendererFactory(_gridControl, gridContentSize);
        // for expressions
        var renderer = rendererFactory.CreateField(Containers, matrices);
        renderer.Render(gridStyle, styleProvider);
    }

    private global::NormeRex.Data.Layout.LayoutDetails.Layout GetLayout(int matrixIndex)
    {
        // The all-plates flag and the matrix index select the leading container.
        return this.Layout.WithLeadingContainer(isAllPlatesMode: IsAllPlatesMode,matrixIndex);
    }

    private int GetSelectedMatrixIndex()
    {
        // Index 0 is used in all-plates mode or when there is one container; otherwise it is the
        // combo position plus 1. For example, four containers with the third entry selected
        // (position 2) give index 3.
        return IsAllPlatesMode || Containers.Count == 1 ? 0 : _selectedPlateIndex + 1;
    }
    #endregion
    /// <summary>
    /// Saves the data from all epry boxes into the model
    /// </summary>
    public void SaveCellsInEditState()
    {
        // Ends the grid's current edit so typed values are committed; needs the template to be
        // applied, because _gridControl is used without a null check.
        _gridControl.EndEdit();
    }
    #region Collection for combobox
    /// <summary>
    /// Updates the collection of plate indices. 
    /// </summary>
    private void UpdateItemControlCollection()
    {
        // Entries are built from the container name and index and need the combo box, Containers
        // and Layout to be present.
        if (_plateTabPlateComboBox is null || Containers == null || Layout == null)
        {
            return;
        }

        List<IndexedItem> itemList;
        if (Containers.Count != 1)
        {
            // With four containers, items carry indices 1 to 3 and text "<container name> 1"
            // through "<container name> 3". With zero containers, Enumerable.Range receives a
            // count of -1 and throws ArgumentOutOfRangeException.
            itemList = Enumerable.Range(1, Containers.Count - 1)
                .Select(index => new IndexedItem(index, 
                $"{ContainerNamingHelper.GetContainerName(UsePlexContainers)} {index}"))
                .ToList();
        }
        else
        {
            // A single container is listed as index 0, matching GetSelectedMatrixIndex, which
            // returns 0 when Count is 1.
            itemList = new List<IndexedItem>
            {
                new IndexedItem(0, $"{ContainerNamingHelper.GetContainerName(UsePlexContainers)} {0}")
            };
        }
        _plateTabPlateComboBox.UpdateItemControlCollection(itemList, ref _selectedPlateIndex, ref _preventItemControlSelectionChanged);
    }
    #endregion

    #region IGridControl implementation

    /// <summary>
    /// Forwards to the control's own Visual.PointToScreen.
    /// </summary>
    Point IGridControl.PointToScreen(Point point) => PointToScreen(point);

    #endregion

    #region Grid logic
    /// <summary>
    /// Updates the field data from the grid cell contents
    /// </summary>
    private void GridControlCellsDataChanged(IReadOnlyList<CellValue> cellValues)
    {
        if (!cellValues.Any())
        {
            return;
        }
        foreach (var cellValue in cellValues)
        {
            if (cellValue.Address.IsPoint)
            {
                var position = Containers.GetPosition(cellValue.Address);
                position[cellValue.Address.Point] = position[cellValue.Address.Point].CloneWithNewValue<string>(cellValue.Value);
            }
        }
        OnDataChanged();
    }
    private void GridControlSelectionChanged(GridRangeInfo info)
    {
        // Selecting cells opens the editor on the selected range at once.
        _gridControl.BeginEdit(info);
    }
    #endregion
}
