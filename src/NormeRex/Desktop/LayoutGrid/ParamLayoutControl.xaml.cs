/*
 * A templated WPF control that shows numeric values for a set of containers in a layout grid and
 * writes the user's cell edits back into the bound Containers. Changes to Layout, Containers,
 * EditableTypes and the view flags all lead to UpdateGrid. UpdateGrid clears the grid, picks one
 * container index through GetIndexForSelectedContainers, builds a style provider for that index
 * and renders through LayoutRendererFactory. OnApplyTemplate looks up the named template parts,
 * detaches handlers from any earlier parts and attaches new ones. Edits come back through
 * OnCellsDataChanged, which updates the data, runs UserInputCommand, refreshes Cells and raises
 * DataChanged. Boolean guard fields stop these paths from re-entering one another.
 */
using CastHelpers;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models;
using Syncfusion.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NormeRex.Desktop.LayoutGrid
{
    /// <summary>
    /// OnApplyTemplate casts this part to ILayoutVisual. If the template has no such part, or the
    /// part does not implement that interface, gridControl stays null and UpdateGrid does nothing.
    /// </summary>
    [TemplatePart(Name = "GridControl", Type = typeof(GridControl))]
    public class ParamLayoutControl : Control, IGridControl
    {
        #region Fields
        /// <summary>
        /// This property has no change callback, so setting it does not trigger a redraw or any
        /// other update in this class.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(ParamLayoutControl),
                                        new PropertyMetadata(default(string)));

        /// <summary>
        /// Every change redraws the grid. While Layout is null, UpdateGrid returns early and
        /// nothing is drawn.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register("Layout", typeof(global::NormeRex.Data.Layout.LayoutDetails.Layout), typeof(ParamLayoutControl),
                                        new PropertyMetadata(null, OnLayoutChanged));

        /// <summary>
        /// A change rebuilds the combo box items and then redraws, except when the new value is
        /// assigned while DataChanged handlers are running.
        /// </summary>
        public static readonly DependencyProperty ContainersProperty =
            DependencyProperty.Register("Containers", typeof(Containers<double>),
                                        typeof(ParamLayoutControl), new PropertyMetadata(null, OnContainersChanged));

        /// <summary>
        /// The default is an empty sequence. GetStyleProvider turns this into an array for
        /// SampleTypeDataPointStyler on every render.
        /// </summary>
        public static readonly DependencyProperty EditableTypesProperty =
            DependencyProperty.Register("EditableTypes", typeof(IEnumerable<int>),
                                        typeof(ParamLayoutControl),
                                        new PropertyMetadata(Enumerable.Empty<int>(), OnEditableTypesChanged));

        /// <summary>
        /// The change callback redraws the grid and shows or collapses the container selection
        /// panel.
        /// </summary>
        public static readonly DependencyProperty IsInMultipleContainerViewProperty =
             DependencyProperty.Register("IsInMultipleContainerView", typeof(bool), typeof(ParamLayoutControl),
                                         new PropertyMetadata(false, OnIsInMultiplePlateViewChanged));

        /// <summary>
        /// The change is applied to the grid only if it already exists. OnApplyTemplate applies it
        /// again, so a value set before the template loads is not lost.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool),
                                        typeof(ParamLayoutControl), new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// The change callback only refreshes the description prefix. The checkbox and tip texts
        /// are built only in OnApplyTemplate, and the combo labels only in
        /// UpdatePlateSelectionComboBox.
        /// </summary>
        public static readonly DependencyProperty UsePlexContainersProperty =
            DependencyProperty.Register("UsePlexContainers", typeof(bool),
                                        typeof(ParamLayoutControl),
                                        new PropertyMetadata(false, OnUsePlexContainersChanged));

        /// <summary>
        /// The default is null, so the conditional call in OnCellsDataChanged skips the command
        /// until one is bound.
        /// </summary>
        public static readonly DependencyProperty UserInputCommandProperty =
            DependencyProperty.Register("UserInputCommand", typeof(ICommand), typeof(ParamLayoutControl),
                                        new PropertyMetadata(default(string)));

        /// <summary>
        /// This property is replaced with a new list from the grid's automation data after each
        /// render and each accepted edit, rather than being changed in place.
        /// </summary>
        public static readonly DependencyProperty CellsProperty =
            DependencyProperty.Register("Cells",
                                        typeof(List<Tuple<object, System.Drawing.Color, int, int, string, bool>>),
                                        typeof(ParamLayoutControl),
                                        new PropertyMetadata(new List<Tuple<object, System.Drawing.Color, int, int, string, bool>>()));

        /// <summary>
        /// Raised by OnDataChanged after a user edit and after ResetPlatesToDefault.
        /// </summary>
        public event EventHandler DataChanged;

        private Panel plateSelectionPanel;
        private Panel innerPlateSelectionPanel;
        private CheckBox plateTabCheckBox;
        private ComboBox plateSelectionComboBox;
        private TextBlock plateSelectionDescriptionTextBlock;
        /// <summary>
        /// Holds the combo box position, not the container index. When there are several containers
        /// the displayed container is this value plus one, as GetIndexForSelectedContainers shows.
        /// </summary>
        private int activeContainerIndex;
        private ILayoutVisual gridControl;
        private NotificationPanel tipBox;
        private TextBlock tipBoxText;

        /// <summary>
        /// Set while IsAllPlatesMode writes to the checkbox, so that the Checked/Unchecked handler
        /// does not call the setter again.
        /// </summary>
        private bool isProgrammaticCheckBoxChange = false;
        /// <summary>
        /// Passed by reference to the combo update helper. OnPlateSelectionChanged ignores
        /// selection changes while this flag is true.
        /// </summary>
        private bool isProgrammaticComboBoxChange = false;
        /// <summary>
        /// Backs IsAllPlatesMode. Because it starts as true, the control starts in
        /// shared-configuration mode and displays container 0.
        /// </summary>
        private bool allPagesMode = true;
        /// <summary>
        /// True while OnCellsDataChanged pushes the command and the Cells refresh, so cell events
        /// raised in that time are ignored.
        /// </summary>
        private bool isSettingValue = false;
        /// <summary>
        /// True while DataChanged handlers run, so a Containers reassignment made by a handler does
        /// not rebuild the combo box and grid.
        /// </summary>
        private bool inDataChanged = false;

        #endregion
        #region Constructor
        static ParamLayoutControl()
        {
            // Points the default style key at this type, so the control takes its template from
            // its theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParamLayoutControl),
                                                     new FrameworkPropertyMetadata(typeof(ParamLayoutControl)));
        }

        public ParamLayoutControl()
        {
        }
        #endregion
        #region Dependency Properties

        /// <summary>
        /// BindableProperty "Description"
        /// </summary>
        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// BindableProperty "Layout"
        /// </summary>
        public global::NormeRex.Data.Layout.LayoutDetails.Layout Layout
        {
            get { return (global::NormeRex.Data.Layout.LayoutDetails.Layout)this.GetValue(LayoutProperty); }
            set { this.SetValue(LayoutProperty, value); }
        }

        private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParamLayoutControl control = (ParamLayoutControl)d;
            control.UpdateGrid();
        }

        /// <summary>
        /// BindableProperty "Containers"
        /// </summary>
        public Containers<double> Containers
        {
            get { return (Containers<double>)this.GetValue(ContainersProperty); }
            set { this.SetValue(ContainersProperty, value); }
        }

        private static void OnContainersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParamLayoutControl control = (ParamLayoutControl)d;
            if (control.inDataChanged)
            {
                return;
            }

            control.UpdatePlateSelectionComboBox();
            control.UpdateGrid();
        }

        /// <summary>
        /// BindableProperty "EditableTypes"
        /// </summary>
        public IEnumerable<int> EditableTypes
        {
            get { return (IEnumerable<int>)this.GetValue(EditableTypesProperty); }
            set { this.SetValue(EditableTypesProperty, value); }
        }

        private static void OnEditableTypesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParamLayoutControl control = (ParamLayoutControl)d;
            control.UpdateGrid();
        }

        /// <summary>
        /// BindableProperty "IsInMultipleContainerView".
        /// Defaults to false, which displays one container at a time.
        /// </summary>
        public bool IsInMultipleContainerView
        {
            get { return (bool)this.GetValue(IsInMultipleContainerViewProperty); }
            set { this.SetValue(IsInMultipleContainerViewProperty, value); }
        }

        private static void OnIsInMultiplePlateViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParamLayoutControl control = (ParamLayoutControl)d;
            control.UpdateGrid();
            control.UpdatePlateSelectionPanelVisibility();
        }

        /// <summary>
        /// BindableProperty "IsReadOnly"
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ParamLayoutControl control = (ParamLayoutControl)d;
            if (control.gridControl != null)
            {
                control.gridControl.IsEnabled = !control.IsReadOnly;
            }
        }

        /// <summary>
        /// BindableProperty "UsePlexContainers"
        /// </summary>
        public bool UsePlexContainers
        {
            get { return (bool)this.GetValue(UsePlexContainersProperty); }
            set { this.SetValue(UsePlexContainersProperty, value); }
        }

        private static void OnUsePlexContainersChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            Update((ParamLayoutControl)dependencyObject);
        }

        /// <summary>
        /// Gets or sets the UserInputCommand.
        /// </summary>
        /// <value>
        /// The UserInputCommand.
        /// </value>
        public ICommand UserInputCommand
        {
            get { return (ICommand)this.GetValue(UserInputCommandProperty); }
            set { this.SetValue(UserInputCommandProperty, value); }
        }


        /// <summary>
        /// BindableProperty "Cells"
        /// </summary>
        public List<Tuple<object, System.Drawing.Color, int, int, string, bool>> Cells
        {
            get { return (List<Tuple<object, System.Drawing.Color, int, int, string, bool>>)this.GetValue(CellsProperty); }
            set { this.SetValue(CellsProperty, value); }
        }

        #endregion

        #region Public

        /// <summary>
        /// The flag is cleared again once every subscriber has returned.
        /// </summary>
        private void OnDataChanged()
        {
            inDataChanged = true;

            DataChanged?.Invoke(this, EventArgs.Empty);

            inDataChanged = false;
        }

        /// <summary>
        /// Setting this from code redraws only indirectly. The checkbox handler runs only if the
        /// checkbox exists and its checked state actually changes.
        /// </summary>
        public bool IsAllPlatesMode
        {
            get { return allPagesMode; }
            set
            {
                allPagesMode = value;
                isProgrammaticCheckBoxChange = true;
                if (plateTabCheckBox != null)
                {
                    plateTabCheckBox.IsChecked = value;
                }

                isProgrammaticCheckBoxChange = false;
            }
        }

        /// <summary>
        /// Templates can be applied more than once, so each part's old handlers are removed before
        /// the part is looked up again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed and the old grid is disposed before it is replaced, so it stops
            // sending edits to this control.
            if (gridControl != null)
            {
                gridControl.CellsDataChanged -= OnCellsDataChanged;
                gridControl.SelectionChanged -= GridControl_SelectionChanged;
                gridControl.Dispose();
            }
            gridControl = GetTemplateChild("GridControl") as ILayoutVisual;

            if (gridControl != null)
            {
                // The converter is set before the first render so the initial cells already use
                // it. IsEnabled is applied after the render.
                gridControl.CellValueConverter = new NumericCellValidatorFormatter();
                UpdateGrid();
                gridControl.IsEnabled = !IsReadOnly;
                gridControl.CellsDataChanged += OnCellsDataChanged;
                gridControl.SelectionChanged += GridControl_SelectionChanged;
            }

            plateSelectionPanel = GetTemplateChild("PlateSelectionPanel") as Panel;
            if(plateSelectionPanel != null)
            {
                plateSelectionPanel.Visibility = IsInMultipleContainerView
                ? Visibility.Visible
                : Visibility.Collapsed;
            }

            // Detaching from the previous combo box avoids duplicate selection callbacks when the
            // template is reapplied.
            if(plateSelectionComboBox != null)
            {
                plateSelectionComboBox.SelectionChanged -= OnPlateSelectionChanged;
            }
            plateSelectionComboBox = GetTemplateChild("PlateSelectionCombo") as ComboBox;
            if(plateSelectionComboBox != null)
            {
                plateSelectionComboBox.SelectionChanged += OnPlateSelectionChanged;
                // The items are filled after the handler is attached. OnPlateSelectionChanged
                // ignores any changes made while the programmatic flag is set.
                UpdatePlateSelectionComboBox();
            }

            plateSelectionDescriptionTextBlock = GetTemplateChild("PlateSelectionDescriptionTextBlock") as TextBlock;
            // Now that the description text block may exist, its container-name prefix is written.
            Update(this);

            tipBox = GetTemplateChild("TipBox") as NotificationPanel;

            tipBoxText = GetTemplateChild("TipBoxText") as TextBlock;
            if (tipBoxText != null)
            {
                // The text is built once here with the current UsePlexContainers value.
                tipBoxText.Text = $"Specify the configuration for each {UsePlexContainers.GetContainerName(false).ToLower()}.";
            }

            // The tip box is only visible when each container is configured separately.
            UpdateTipboxVisibility();

            innerPlateSelectionPanel = GetTemplateChild("PlateTabInnerPlateSelectionPanel") as Panel;
            if(innerPlateSelectionPanel != null)
            {
                // The inner selector is hidden in shared mode because only container 0 is shown
                // then.
                innerPlateSelectionPanel.Visibility = IsAllPlatesMode
                ? Visibility.Collapsed
                : Visibility.Visible;
            }

            // Detaching from the old checkbox keeps a replaced template from calling this handler.
            if (plateTabCheckBox != null)
            {
                plateTabCheckBox.Checked -= OnPlateTabCheckBoxChanged;
                plateTabCheckBox.Unchecked -= OnPlateTabCheckBoxChanged;
            }
            plateTabCheckBox = GetTemplateChild("PlateTabCheckBox") as CheckBox;
            if (plateTabCheckBox != null)
            {
                // The initial state is set before the handlers are attached, so this sync does not
                // trigger a save and redraw.
                plateTabCheckBox.IsChecked = IsAllPlatesMode;
                plateTabCheckBox.Content = $"Apply the same configuration to all {UsePlexContainers.GetContainerName(false).ToLower()}s.";
                plateTabCheckBox.Checked += OnPlateTabCheckBoxChanged;
                plateTabCheckBox.Unchecked += OnPlateTabCheckBoxChanged;
            }
        }

        private LayoutGridStyle GetPlateGridStyle()
        {
            // A new style object is created for each render: content cells are colored and the
            // layout is drawn as a grid.
            return  new LayoutGridStyle()
            {
                ColorContentCells = true,
                LayoutGridMode = LayoutGridMode.Grid,
            };
        }

        /// <summary>
        /// This runs for both user clicks and programmatic changes. Only a user click writes the
        /// new state back through IsAllPlatesMode.
        /// </summary>
        private void OnPlateTabCheckBoxChanged(object sender, RoutedEventArgs e)
        {
            // Ends any open cell edit while the container it belongs to is still displayed.
            SaveCellsInEditState();
            if (!isProgrammaticCheckBoxChange)
            {
                IsAllPlatesMode = plateTabCheckBox.IsChecked == true;
            }
            if(plateSelectionComboBox != null)
            {
                // Resetting to the first entry can raise OnPlateSelectionChanged if the index
                // changes, which redraws once more before the redraw below.
                plateSelectionComboBox.SelectedIndex = 0;
            }

            UpdatePlateSelectionPanelVisibility();
            UpdateTipboxVisibility();
            UpdateGrid();
        }

        /// <summary>
        /// This is static so the UsePlexContainers callback and OnApplyTemplate can share it. It
        /// does nothing before the text block is found.
        /// </summary>
        private static void Update(ParamLayoutControl control)
        {
            if(control.plateSelectionDescriptionTextBlock != null)
            {
                control.plateSelectionDescriptionTextBlock.Text = $"{control.UsePlexContainers.GetContainerName(false)}: ";
            }
        }

        /// <summary>
        /// Copies only the container currently on display from the given set. For example, in
        /// per-container mode with combo position 2, only container 3 is replaced. A null argument
        /// leaves everything unchanged.
        /// </summary>
        public void ResetPlatesToDefault(Containers<double> containers)
        {
            if (containers == null)
            {
                return;
            }

            var index = GetIndexForSelectedContainers();

            // This indexes the bound Containers as well, so it must not be null here.
            Containers[index] = containers[index];
            UpdateGrid();
            OnDataChanged();
        }

        #endregion

        #region Private

        /// <summary>
        /// Builds one item per selectable container. The combo position always maps to the
        /// container through GetIndexForSelectedContainers.
        /// </summary>
        private void UpdatePlateSelectionComboBox()
        {
            if (plateSelectionComboBox == null || Containers == null) return;

            List<IndexedItem> items;
            // With a single container, that container is listed as index 0 and it is also the one
            // displayed.
            if (Containers.Count == 1)
            {
                items = new List<IndexedItem>
                {
                    new IndexedItem(0, $"{UsePlexContainers.GetContainerName(false)} {0}")
                };
            }
            else
            {
                // Container 0 is left out. For example, Count 4 gives items 1, 2 and 3, and combo
                // position k shows container k+1.
                items = Enumerable
                        .Range(1, Containers.Count - 1)
                        .Select(i => new IndexedItem(i, $"{UsePlexContainers.GetContainerName(false)} {i}")).ToList();
            }

            plateSelectionComboBox.UpdateItemControlCollection(items, ref activeContainerIndex, ref isProgrammaticComboBoxChange);
        }

        /// <summary>
        /// Shared mode or a single container gives 0. Otherwise combo position 0 gives container 1,
        /// and so on. Containers must not be null.
        /// </summary>
        private int GetIndexForSelectedContainers()
        {
            return IsAllPlatesMode || Containers.Count == 1
                   ? 0
                   : (activeContainerIndex + 1);
        }

        /// <summary>
        /// Changes made while filling the items are skipped. A user change commits the open edit
        /// before switching containers.
        /// </summary>
        private void OnPlateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isProgrammaticComboBoxChange) return;

            SaveCellsInEditState();
            // If the combo box is missing, the position falls back to 0, which shows container 1
            // in per-container mode.
            activeContainerIndex = plateSelectionComboBox?.SelectedIndex ?? 0;
            UpdateGrid();
        }

        private void UpdateTipboxVisibility()
        {
            if (tipBox != null)
            {
                tipBox.Visibility = IsAllPlatesMode ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void UpdatePlateSelectionPanelVisibility()
        {
            // Without the outer panel, the inner panel is left unchanged as well.
            if (plateSelectionPanel == null) return;

            plateSelectionPanel.Visibility = IsInMultipleContainerView
                                            ? Visibility.Visible
                                            : Visibility.Collapsed;
            if(innerPlateSelectionPanel != null)
            {
                innerPlateSelectionPanel.Visibility = IsAllPlatesMode
                                                    ? Visibility.Collapsed
                                                    : Visibility.Visible;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens an editor on the newly selected range, so typing goes straight into the cell.
        /// </summary>
        private void GridControl_SelectionChanged(GridRangeInfo obj)
        {
            gridControl.BeginEdit(obj);
        }

        /// <summary>
        /// This dereferences gridControl directly. The checkbox and combo handlers call it before
        /// the displayed container changes.
        /// </summary>
        public void SaveCellsInEditState()
        {
            gridControl.EndEdit();
        }

        /// <summary>
        /// Ignores events raised while values are being pushed, and empty batches. Range addresses
        /// in the batch are skipped, and only single cells are written.
        /// </summary>
        private void OnCellsDataChanged(IReadOnlyList<CellValue> data)
        {
            if (isSettingValue || !data.Any())
            {
                return;
            }

            foreach (var cell in data)
            {
                // Each value is parsed with the invariant culture. "1.5e3" gives 1500, while "1,5"
                // throws, because NumberStyles.Float has no thousands separator. The position
                // entry is replaced through CloneWithNewValue rather than changed in place.
                if (cell.Address.IsPoint)
                {
                    // parse the cell's value.
                    var sValue = double.Parse(cell.Value, NumberStyles.Float, CultureInfo.InvariantCulture);

                    // find the container/position/well that this cell corresponds to
                    IPosition position = Containers.GetPosition(cell.Address);

                    // update the location in the bound data with the value from the cell.
                    position[cell.Address.Point] = position[cell.Address.Point].CloneWithNewValue(sValue);
                }
            }

            // suppress handling of cell changes while the values are pushed
            isSettingValue = true;

            // notify about the user input
            UserInputCommand?.Execute(null);

            // cells from controller updated
            Cells = gridControl.GetAutomationData();

            // setting complete
            isSettingValue = false;

            // DataChanged is raised after the guard is cleared and Cells is refreshed, so
            // subscribers see the updated values.
            OnDataChanged();
        }

        /// <summary>
        /// Does nothing until Containers, Layout and the grid all exist. Each call clears the grid
        /// and redraws only the container chosen by GetIndexForSelectedContainers.
        /// </summary>
        private void UpdateGrid()
        {
            if (Containers == null || Layout == null || gridControl == null) return;

            gridControl.Reset();

            var gridStyle = GetPlateGridStyle();
            var containerRangeToDisplay = GetIndexForSelectedContainers();
            var correctedLayout = CorrectedLayout(containerRangeToDisplay);
            // Selects the data of only the chosen container for the renderer.
            var localPdrs = new LayoutVisualDataSelector<double>(Containers)
                            .SelectData(containerRangeToDisplay)
                            .ToArray();

            var styleProvider = GetStyleProvider(correctedLayout, containerRangeToDisplay);
            // The grid is described as one matrix with the width and height of the corrected
            // layout, and each position takes one cell.
            var fullLayoutDimensions = new GridContentSize(
                                                            matricesCount: 1,
                                                            correctedLayout.Width,
                                                            correctedLayout.Height,
                                                            Containers.NumPositions,
                                                            positionWidth: 1,
                                                            positionHeight: 1);
            var factory = new LayoutRendererFactory(gridControl, fullLayoutDimensions);
            // The values are drawn as the Calibration matrix type, using the full Containers set
            // and the selected data.
            var grid = factory.CreateNumeric(Containers, localPdrs, MatrixType.Calibration.AsArray());
            grid.Render(gridStyle, styleProvider);

            // Cells is refreshed after every render so bindings see the contents of the redrawn
            // grid.
            Cells = gridControl.GetAutomationData();

            UpdateTipboxVisibility();
        }

        private global::NormeRex.Data.Layout.LayoutDetails.Layout CorrectedLayout(int rangeIndex)
        {
            // Lets LayoutHelper adjust the layout for the current mode and container index.
            return LayoutHelper.WithLeadingContainer(Layout, IsAllPlatesMode, rangeIndex);
        }


        private IStyleProvider GetStyleProvider(global::NormeRex.Data.Layout.LayoutDetails.Layout correctedLayout, int containerIndex)
        {
            // The coloring follows the chosen container index in both modes.
            var coloringSchema = correctedLayout.GetColoringSchema(containerIndex);
            IEnumerable<IndexedPosition> indexedPositions;
            if (IsAllPlatesMode)
            {
                // In shared mode the positions come from the first container of the uncorrected
                // Layout, not from the corrected layout.
                indexedPositions = Layout.Containers.First().IndexedPositions();
            }
            else
            {
                var matchingContainer = correctedLayout.GetCorrespondingContainer(containerIndex);
                indexedPositions = matchingContainer.IndexedPositions();
            }

            // Editable types and positions are copied into arrays, so later changes to
            // EditableTypes only take effect on the next redraw.
            return new SampleTypeDataPointStyler(coloringSchema,
                                                EditableTypes.ToArray(),
                                                indexedPositions.ToArray());
        }

        #endregion

        #region InterFace

        /// <summary>
        /// Converts a <see cref="T:System.Windows.Point" /> from given visual to screen coordinates.
        /// </summary>
        Point IGridControl.PointToScreen(Point point)
        {
            // Exposes Visual.PointToScreen through the interface, so grid code can convert points
            // to screen coordinates.
            return PointToScreen(point);
        }
        #endregion
    }
}
