/*
 * Edits the position expressions of every container as a grid of strings and stores them as XML in
 * a property of a bound object. SetupValueBinding records the object and property;
 * SetExternalContext supplies the layout, containers and plex flag, read by reflection.
 * AdjustEditorContext builds the grid from the stored XML, pushes it into the editor control on
 * the dispatcher and restarts the delay engine. Edits in the control also restart that engine, and
 * when it elapses the summary is refreshed and the grid is serialized back into the bound
 * property. DataContainer holds the popup size, which the expand and collapse commands change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces.Desktop;
using GalaSoft.MvvmLight.Command;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using System.Reflection;
using NormeRex.Desktop.LayoutGrid;
using System.Windows;
using NormeRex.MatrixTransform.EditorControl.Helpers;

namespace NormeRex.Desktop.Analysis.Controls
{
    /// <summary>
    /// Drop-down property editor that hosts a PositionExpressionPlateControl and keeps it
    /// synchronized in both directions with an XML string property.
    /// </summary>
    public class ParamPropertyEditorControl : PanelCustomPropertyEditorControlBase
    {
        /// <summary>
        /// Property names looked up by reflection on the external context; a missing property
        /// simply yields null or false.
        /// </summary>
        private const string LayoutPropertyName = "Layout";
        private const string ContainersPropertyName = "Containers";
        private const string UsePlexPropertyName = "UsePlexContainers";
        /// <summary>
        /// A cell holding this value has no expression and is left out of the serialized XML.
        /// </summary>
        private const string DefaultExpressionValue = "x";
        static ParamPropertyEditorControl()
        {
            // Makes WPF look up this control's default style by its own type rather than the base
            // type's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParamPropertyEditorControl), new FrameworkPropertyMetadata(typeof(ParamPropertyEditorControl)));
        }
        private object _valueContext;
        private string _valuePropertyName;
        /// <summary>
        /// Each edit or context push calls Restart on it, and its Elapsed event triggers the
        /// summary update and the write-back to the bound property.
        /// </summary>
        private readonly DelayOperationEngine _dataEngine = new DelayOperationEngine(300);
        private readonly PositionExpressionPlateControl _editorControl = new PositionExpressionPlateControl();
        private IExternalContext _externalContext;
        /// <summary>
        /// Set while AdjustEditorContext assigns the editor's properties, so the DataChanged events
        /// those assignments cause do not restart the engine a second time.
        /// </summary>
        private bool _isUpdatingContextFromGrid;
        /// <summary>
        /// Bindable popup state: the scroll area size and whether the popup is expanded, plus the
        /// commands that switch between the default and screen-filling sizes.
        /// </summary>
        protected class DataContainer : DataContainerBase
        {
            private double _scrollMaxHeight;
            private double _scrollWidth;
            private bool _isPopupExpanded;
            private RelayCommand _expandPopupRelayCommand;
            private RelayCommand _collapsePopupRelayCommand;
            private PositionExpressionPlateControl _grid;
            /// <summary>
            /// Size used before the first expand and restored by the collapse command.
            /// </summary>
            private double _defaultScrollMaxHeight = 456;
            private double _defaultScrollWidth = 700;

            public DataContainer(PositionExpressionPlateControl grid)
            {
                Grid = grid;
                ScrollMaxHeight = _defaultScrollMaxHeight;
                ScrollWidth = _defaultScrollWidth;

                ExpandPopupCommand = new RelayCommand(
                    delegate
                    {
                        IsPopupExpanded = true;
                        // The grid's top-left corner in screen coordinates decides how much
                        // vertical room is left below it.
                        Point topLeftPoint = Grid.PointToScreen(new Point(0, 0));
                        // For example, a 1080-pixel-high screen with the grid's top at 300 gives
                        // 1080 - 8 - 300 = 772.
                        ScrollMaxHeight = SystemParameters.FullPrimaryScreenHeight - 8 - topLeftPoint.Y;
                        ScrollWidth = SystemParameters.FullPrimaryScreenWidth - 16;
                        // Columns are resized to the new width so they fill the widened scroll
                        // area.
                        Grid.AdjustColumnsWidth(ScrollWidth);
                    });

                CollapsePopupCommand = new RelayCommand(
                    delegate
                    {
                        IsPopupExpanded = false;
                        ScrollMaxHeight = _defaultScrollMaxHeight;
                        ScrollWidth = _defaultScrollWidth;
                        // Columns shrink back to fit the default width.
                        Grid.AdjustColumnsWidth(_defaultScrollWidth);
                    });
            }

            public double ScrollMaxHeight
            {
                get { return _scrollMaxHeight; }
                set
                {
                    _scrollMaxHeight = value;
                    RaisePropertyChanged("ScrollMaxHeight");
                }
            }

            public double ScrollWidth
            {
                get { return _scrollWidth; }
                set
                {
                    _scrollWidth = value;
                    RaisePropertyChanged("ScrollWidth");
                }
            }

            public bool IsPopupExpanded
            {
                get { return _isPopupExpanded; }
                set
                {
                    _isPopupExpanded = value;
                    RaisePropertyChanged("IsPopupExpanded");
                }
            }

            public RelayCommand ExpandPopupCommand
            {
                get { return _expandPopupRelayCommand; }
                set
                {
                    _expandPopupRelayCommand = value;
                }
            }

            public RelayCommand CollapsePopupCommand
            {
                get { return _collapsePopupRelayCommand; }
                set
                {
                    _collapsePopupRelayCommand = value;
                }
            }
            public PositionExpressionPlateControl Grid
            {
                get { return _grid; }
                private set { _grid = value; }
            }
        }
        /// <summary>
        /// The popup state gets the same editor instance that this control configures, so its
        /// commands measure and resize the visible grid.
        /// </summary>
        protected override PanelCustomPropertyEditorControlBase.DataContainerBase SetupDataContainer()
        {
            return new DataContainer(_editorControl);
        }

        /// <summary>
        /// Closing the drop-down collapses the popup so it reopens at the default size; nothing
        /// happens if the container is not a DataContainer.
        /// </summary>
        private void OnDropDownClosed(object sender, EventArgs eventArgs)
        {
            var container = _container as DataContainer;
            if (container == null)
            {
                return;
            }
            container.CollapsePopupCommand.Execute(null);
        }
        public ParamPropertyEditorControl()
        {
            // The engine's Elapsed event is what finally writes the grid back into the bound
            // property.
            _dataEngine.Elapsed += new Action<object>(OnDataEngineElapsed);

            _editorControl.Margin = new Thickness(2);
            _editorControl.HorizontalAlignment = HorizontalAlignment.Stretch;
            _editorControl.VerticalAlignment = VerticalAlignment.Stretch;
            _editorControl.Loaded += new RoutedEventHandler(OnSampleTypeEditorReady);
            DropDownClosed += OnDropDownClosed;
        }

        /// <summary>
        /// The current thread is checked against the dispatcher's: on the UI thread the update runs
        /// at once, otherwise it is queued with BeginInvoke so the controls are touched from the UI
        /// thread.
        /// </summary>
        private void OnDataEngineElapsed(object arg)
        {
            Action action = new Action(UpdateEditorAndSummary);
            if (System.Threading.Thread.CurrentThread == Dispatcher.Thread)
            {
                action();
                return;
            }
            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Subscribes to the editor's edits and then tries to load the grid; the load does nothing
        /// until both an external context and a value binding are present.
        /// </summary>
        public override void Initialize(string settings)
        {
            InitializeEditorControl();
            AdjustEditorContext();
        }

        /// <summary>
        /// Sets the external context, the current measurements
        /// </summary>
        /// <param name="externalContext">measurements context</param>
        public override void SetExternalContext(IExternalContext externalContext)
        {
            // The old context is unsubscribed before the new one is stored, so a replaced context
            // no longer triggers reloads.
            if (_externalContext != null)
            {
                _externalContext.PropertyChanged -= OnExternalContextPropertyChanged;
            }
            _externalContext = externalContext;
            if (_externalContext != null)
            {
                _externalContext.PropertyChanged += OnExternalContextPropertyChanged;
            }
            AdjustEditorContext();
        }
        /// <summary>
        /// Returns null when the context is null, the property does not exist or its value is not a
        /// T.
        /// </summary>
        private static T GetPropertyTypedValue<T>(object context, string propertyName) where T : class
        {
            return context?.GetType().GetProperty(propertyName)?.GetValue(context, null) as T;
        }
        /// <summary>
        /// Works for value types too: any missing or mistyped value gives default(T), so an absent
        /// UsePlexContainers property reads as false.
        /// </summary>
        private static T GetPropertyValue<T>(object context, string propertyName)
        {
            object value = context == null ? null : context.GetType().GetProperty(propertyName)?.GetValue(context, null);
            if (!(value is T))
            {
                return default(T);
            }
            return (T)value;
        }
        /// <summary>
        /// Event handler for external context changes of the layout and the containers
        /// </summary>
        /// <param name="sender">sender of the changed event</param>
        /// <param name="e">event arguments, telling the property name</param>
        private void OnExternalContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only layout and container changes rebuild the grid; other property changes are
            // ignored.
            if (e.PropertyName == LayoutPropertyName || e.PropertyName == ContainersPropertyName)
            {
                AdjustEditorContext();
            }
        }
        /// <summary>
        /// Reads the context, rebuilds the grid from the stored value and pushes both into the
        /// editor control.
        /// </summary>
        private void AdjustEditorContext()
        {
            Data.Layout.LayoutDetails.Layout layout = GetPropertyTypedValue<Data.Layout.LayoutDetails.Layout>(_externalContext, LayoutPropertyName);
            Data.Pmc.Containers<double> containers = GetPropertyTypedValue<Data.Pmc.Containers<double>>(_externalContext, ContainersPropertyName);
            bool usePlex = GetPropertyValue<bool>(_externalContext, UsePlexPropertyName);
            // Without a layout and a container set the grid dimensions are unknown, so the editor
            // keeps its current contents.
            if (layout == null || containers == null)
            {
                return;
            }
            // Null when no value binding is set or the stored XML yields no items.
            List<List<string>> positionExpressions = GetCurrentPositionExpressions();
            if (positionExpressions == null)
            {
                return;
            }

            // Assignments are queued on the dispatcher so the editor control is changed from the
            // UI thread.
            Dispatcher.BeginInvoke(
                new Action(
                    delegate
                    {
                        _isUpdatingContextFromGrid = true;
                        _editorControl.Containers = positionExpressions;
                        _editorControl.Layout = layout;
                        // Multiple-plate view is switched on when there is more than one
                        // container.
                        _editorControl.IsMultiplePlateView = containers.Count > 1;
                        _editorControl.UsePlexContainers = usePlex;
                        _isUpdatingContextFromGrid = false;
                        // Restarting after the flag is cleared schedules one summary update and
                        // write-back for the pushed data.
                        _dataEngine.Restart();
                    }));
        }

        /// <summary>
        /// Only records the binding; the grid is loaded from it on the next AdjustEditorContext.
        /// </summary>
        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _valuePropertyName = valuePropertyName;
            _valueContext = context;
            _editorControl.IsReadOnly = !isWriteable;
        }

        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
        {
            throw new NotSupportedException("");
        }

        /// <summary>
        /// Afterwards GetCurrentPositionExpressions returns null and UpdateValueContextFromGrid
        /// writes nothing.
        /// </summary>
        public override void ClearValueBinding()
        {
            _valuePropertyName = null;
            _valueContext = null;
        }

        /// <summary>
        /// Every value is accepted and no error message is produced.
        /// </summary>
        public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        public override void InvokeOpeningFocus()
        {
        }
        #region Event Handlers
        private void OnSampleTypeEditorReady(object sender, EventArgs e)
        {
        }
        private void InitializeEditorControl()
        {
            _editorControl.DataChanged += OnDataChanged;
        }
        /// <summary>
        /// Edits made by the user restart the engine; edits caused by AdjustEditorContext are
        /// skipped through the flag.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs e)
        {
            if (!_isUpdatingContextFromGrid)
            {
                _dataEngine.Restart();
            }
        }
        
        /// <summary>
        /// Turns every grid column list into a numbered container and writes the XML of all
        /// containers into the bound property.
        /// </summary>
        private void UpdateValueContextFromGrid()
        {
            MatrixTransformAnalysisTransformsTransformSettingsPositionExpression transformExpression = new MatrixTransformAnalysisTransformsTransformSettingsPositionExpression();

            transformExpression.Container =
                _editorControl.Containers.Select((container, index) => CreatePositionExpressionContainer(container, index)).ToArray();

            // Without a binding the containers are built but not stored anywhere.
            if (_valueContext != null && !String.IsNullOrEmpty(_valuePropertyName))
            {
                PropertyInfo prop = _valueContext.GetType().GetProperty(_valuePropertyName);
                if (prop != null)
                {
                    string valueXml = MatrixTransformAnalysisSerializer.SerializeItems(
                        transformExpression.Container,
                        "Container");
                    
                    prop.SetValue(_valueContext, valueXml, null);
                }
            }
        }

        /// <summary>
        /// Groups equal non-default cells into one expression whose Positions lists their 1-based
        /// positions. For example, index 0 with cells ["a","x","a","b",""] gives Num 1 with "a" at
        /// "1,3" and "b" at "4"; the "x" and the empty cell produce no expression.
        /// </summary>
        private static MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer CreatePositionExpressionContainer(List<string> cells, int index)
        {
            MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer container = new MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer
            {
                Num = index + 1
            };
            List<MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainerExpression> expressions = new List<MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainerExpression>();
            for (int position = 0; position < cells.Count; position++)
            {
                string cell = cells[position];
                if (cell.Equals(DefaultExpressionValue))
                {
                    continue;
                }

                // A value seen before gets this position appended to its existing list instead of
                // a second entry.
                MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainerExpression existing = expressions.FirstOrDefault(expression => expression.Value == cell);
                if (existing != null)
                {
                    existing.Positions = existing.Positions + string.Format(",{0}", position + 1);
                }
                else if (!String.IsNullOrEmpty(cell))
                {
                    expressions.Add(new MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainerExpression
                    {
                        Value = cell,
                        Positions = string.Format("{0}", position + 1)
                    });
                }
            }
            container.Expression = expressions.ToArray();
            return container;
        }

        /// <summary>
        /// The summary text is built from the cells of the first container only.
        /// </summary>
        private void UpdateSummaryMessage()
        {
            ((DataContainer)_container).Summary = _editorControl.Containers[0].Select(x => x).ToList().TranslateInvariantListToCurrentCultureSummary();
        }

        /// <summary>
        /// Starts from an all-"x" grid sized by the layout and container count, then fills in each
        /// stored expression at its listed positions. For example, a container with Num 2 and
        /// Positions "1,3" for value "a" sets cells 0 and 2 of the second list to "a".
        /// </summary>
        private List<List<string>> GetCurrentPositionExpressions()
        {
            if (_valueContext != null && !String.IsNullOrEmpty(_valuePropertyName))
            {
                PropertyInfo prop = _valueContext.GetType().GetProperty(_valuePropertyName);
                if (prop != null)
                {
                    MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer[] items =
                        MatrixTransformAnalysisSerializer.DeserializeItems<MatrixTransformAnalysisTransformsTransformSettingsPositionExpressionContainer>(
                        (string)prop.GetValue(_valueContext, null));
                    if (items == null)
                    {
                        return null;
                    }

                    List<List<string>> positionExpressions = GetPositionExpressionGrids();
                    foreach (var item1 in items)
                    {
                        if (item1.Expression != null)
                        {
                            foreach (var item2 in item1.Expression)
                            {
                                // Positions are 1-based, matching the format written by
                                // CreatePositionExpressionContainer.
                                int[] positions = CsvFormatter.ReadCsvToInts(item2.Positions);
                                foreach (int position in positions)
                                {
                                    // Container numbers and positions beyond the grid's current
                                    // size are skipped rather than growing the grid.
                                    if (positionExpressions.Count > item1.Num - 1)
                                    {
                                        if (positionExpressions[item1.Num - 1].Count > position - 1)
                                        {
                                            positionExpressions[item1.Num - 1][position - 1] = item2.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return positionExpressions;
                }
            }

            return null;
        }
        /// <summary>
        /// Produces one list per container, each with Height times Width cells set to "x"; an
        /// 8-by-12 layout with 2 containers gives two lists of 96 cells. Its caller runs only after
        /// AdjustEditorContext has checked that layout and containers exist.
        /// </summary>
        private List<List<string>> GetPositionExpressionGrids()
        {
            Data.Layout.LayoutDetails.Layout layout = GetPropertyTypedValue<Data.Layout.LayoutDetails.Layout>(_externalContext, LayoutPropertyName);
            Data.Pmc.Containers<double> containers = GetPropertyTypedValue<Data.Pmc.Containers<double>>(_externalContext, ContainersPropertyName);

            int containerCount = containers.Count;
            int singleContainerSize = layout.Height * layout.Width;

            string[] values = new string[singleContainerSize];
            for (int i = 0; i < singleContainerSize; i++)
            {
                values[i] = "x";
            }
            List<List<string>> positionExpressions = new List<List<string>>();
            for (int i = 0; i < containerCount; i++)
            {
                // Each container gets its own copy of the array, so editing one list leaves the
                // others unchanged.
                positionExpressions.Add(new List<string>(values));
            }

            return positionExpressions;
        }
        /// <summary>
        /// Refreshes the summary first and then writes the grid back into the bound property.
        /// </summary>
        private void UpdateEditorAndSummary()
        {
            UpdateSummaryMessage();
            UpdateValueContextFromGrid();
        }

        #endregion
    }
}
