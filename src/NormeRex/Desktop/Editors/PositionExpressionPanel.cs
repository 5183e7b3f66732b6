/*
 * Edits a serialized set of per-position expressions for a plate layout through an embedded plate
 * control, keeping that control and a string binding source in step. Loading runs from the binding
 * value through ParseSettings into freshly built containers, which are pushed into the control on
 * the UI thread while change events are suppressed. Saving runs the other way: each DataChanged
 * restarts a delay timer, and when it elapses the work moves to the UI thread, the summary text is
 * rebuilt and the containers are serialized back into the binding value. Control edits are only
 * observed after Initialize, because that is where DataChanged is subscribed.
 */
#region

using System;using System.Collections.Generic;using System.Globalization;using System.Linq;using System.Threading;using System.Windows;using System.Windows.Data;using System.Windows.Threading;using LayoutGridPopups;using NormeRex.Data;using NormeRex.Data.Helpers;using static NormeRex.Data.Layout.LayoutDetails;using NormeRex.Data.MatrixTransform;using NormeRex.Data.Pmc;using NormeRex.Data.Xml;using NormeRex.Desktop.LayoutGrid;using NormeRex.Desktop.Editors;using NormeRex.PlugIns.PropertyGrid;

#endregion

namespace NormeRex.Desktop.Editors
{
    /// <summary>
    /// Position expression panel
    /// </summary>
    public class PositionExpressionPanel : PanelEditor<IBindingSource<string>, IProtocolContext>
    {
        /// <summary>
        /// Every position of a fresh container starts with this value, and positions still holding
        /// it are left out when serializing.
        /// </summary>
        private const string DefaultExpressionValue = "x";
        /// <summary>
        /// Only changes to these context properties cause the editor to reload from the model.
        /// </summary>
        static readonly string[] ContextProperties;
        /// <summary>
        /// Coalesces bursts of edits: each DataChanged restarts it, so the binding is written once
        /// changes pause for the delay given at construction.
        /// </summary>
        private readonly DelayOperationEngine mUpdateBindingTimer;
        private readonly PositionExpressionPlateControl mSampleTypeEditor;
        private readonly PositionExpressionPopupViewModel mEmbeddedEditor;
        /// <summary>
        /// Set while the model is pushed into the control, so the DataChanged events this raises
        /// don't restart the timer and write the just-loaded value back.
        /// </summary>
        private bool mSuppressChangeEvent;
        /// <summary>
        /// Initialized
        /// </summary>
        static PositionExpressionPanel()
        {
            ContextProperties = new[] { "Layout", "Containers" };
            // Makes WPF look up this type's own default style instead of the base class's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PositionExpressionPanel), new FrameworkPropertyMetadata(typeof(PositionExpressionPanel)));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PositionExpressionPanel"/> class. 
        /// </summary>
        public PositionExpressionPanel()
        { 
            mUpdateBindingTimer = new DelayOperationEngine(300);
            mSampleTypeEditor = new PositionExpressionPlateControl();
            mEmbeddedEditor = new PositionExpressionPopupViewModel(mSampleTypeEditor);
            _container.Editor = mEmbeddedEditor;
            // The timer callback may arrive on a thread other than the UI thread, hence the
            // marshalling wrapper.
            mUpdateBindingTimer.Elapsed += ThreadSafeSyncControlsWithEditor;
            mSampleTypeEditor.Margin = new Thickness(2);
            mSampleTypeEditor.HorizontalAlignment = HorizontalAlignment.Stretch;
            mSampleTypeEditor.VerticalAlignment = VerticalAlignment.Stretch;
            mSampleTypeEditor.Loaded += OnSampleTypeEditorReady;
        }
        /// <summary>
        /// A handler called on editor submit action
        /// </summary>
        protected override void OnSubmit()
        {
            base.OnSubmit();
            // Pending cell edits are committed before the popup collapses, so they are part of the
            // control's data when it closes.
            mSampleTypeEditor.SaveCellsInEditState();
            mEmbeddedEditor?.CollapsePopupCommand.Execute(null);
        }
        private void ThreadSafeSyncControlsWithEditor(object state)
        {
            // Runs directly on the UI thread; otherwise it is queued there, since the control and
            // the binding are touched.
            if (Thread.CurrentThread == Dispatcher.Thread)
                SyncControlsAndUpdateBinding();
            else
                Dispatcher.BeginInvoke(SyncControlsAndUpdateBinding, new object[0]);
        }
        /// <summary>
        /// Initializes the editor with specified serialized settings
        /// </summary>
        /// <param name="settings">The settings.</param>
        public override void Initialize(string settings)
        {
            PrepareEditor();
            UpdateFromModel();
        }
        /// <summary>
        /// Sets the external context.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void SetExternalContext(IExternalContext context)
        {
            base.SetExternalContext(context);
            UpdateFromModel();
        }
        protected override void HandleContextPropertyChanged(string propertyName)
        {
            if (!ContextProperties.Contains(propertyName))
                return;
                
            UpdateFromModel();
        }
        private void UpdateFromModel()
        {
            var container = BindingSource == null ? string.Empty : BindingSource.Value;
            // A null binding source gives an empty string, which ParseSettings turns into null, so
            // nothing is loaded.
            var settings = ParseSettings(container);
            
            if (Context?.Layout == null || settings?.Containers == null)
                return;
            // The control is updated asynchronously on the dispatcher, after the parsed settings
            // have been captured.
            Dispatcher.BeginInvoke((Action)delegate
                                             {
                                                mSuppressChangeEvent = true;
                                                mSampleTypeEditor.IsAllPlatesMode = settings.UseCommonContainer;
                                                mSampleTypeEditor.Containers = settings.Containers;
                                                mSampleTypeEditor.Layout = Context.Layout;
                                                mSampleTypeEditor.IsMultiplePlateView = Context.Containers.Count > 1;
                                                mSampleTypeEditor.UsePlexContainers = Context.Measurements.UsePlexContainers;
                                                mSuppressChangeEvent = false;
                                             // Runs after the flag is cleared and only refreshes
                                             // the summary, leaving the binding value untouched.
                                             SyncControlsWithEditor();
                                             }, new object[0]);
        }
        /// <summary>
        /// A handler called at the binding time
        /// </summary>
        protected override void OnBind()
        {
            // Mirrors the binding source's read-only state onto the control one way, from the
            // property named by IsReadOnlyPropertyName on its Context.
            Binding binding = new Binding(BindingSource.IsReadOnlyPropertyName)
                              {
                                  Mode = BindingMode.OneWay,
                                  Source = BindingSource.Context
                              };
            BindingOperations.SetBinding(mSampleTypeEditor, PositionExpressionPlateControl.IsReadOnlyProperty, binding);
        }
        /// <summary>
        /// A handler called at the clean up time
        /// </summary>
        public override void ClearBinding()
        {
            BindingOperations.ClearBinding(mSampleTypeEditor, PositionExpressionPlateControl.IsReadOnlyProperty);
        }
        private void OnSampleTypeEditorReady(object sender, EventArgs e)
        {
        }
        void PrepareEditor()
        {
            mSampleTypeEditor.DataChanged += OnDataChanged;
        }
        void OnDataChanged(object sender, EventArgs e)
        {
            if (mSuppressChangeEvent)
                return;
            // Restarting rather than starting means only the last of several quick edits triggers
            // the save.
            mUpdateBindingTimer.Restart(null);
        }
        void UpdateBinding()
        {
            BindingSource.Value = SerializePreferences();
        }
        private string SerializePreferences()
        {
            var settings = new PositionExpressionSettingsData
                           {
                               Container = mSampleTypeEditor.Containers.Select((c, containerNum) => CollectExpressions(c, containerNum)).ToArray(),
                               UseCommonContainer = mSampleTypeEditor.IsAllPlatesMode
                           };            
            return MtaSerializer.Serialize(settings, "PositionExpression");
        }
        PositionExpressionSettingsDataContainer CollectExpressions(Container<string> container, int containerNum)
        {
            // Maps container indices to stored numbers: with several containers, index 0 (all
            // plates) is stored as -1 and index k as k; with a single container the number is
            // always 1. For example, index 2 of 4 is stored as 2.
            var plateNum = mSampleTypeEditor.Containers.Count > 1 ? (containerNum != 0) ? containerNum : -1 : 1;

            var This = new PositionExpressionSettingsDataContainer { Num = plateNum };
            var expressions = new List<PositionExpressionSettingsDataContainerExpression>();
            // Groups positions by value into 1-based comma lists; if positions 0 and 2 hold "A"
            // and position 1 holds "B", the result is A→"1,3" and B→"2", in order of first
            // appearance.
            for (int n = 0; n < container[0].NumPositions; n++)
            {
                string value = container[0][n][0].GetValue<string>();
                if (value == DefaultExpressionValue)
                    continue;
                var expressionName = expressions.FirstOrDefault(e => (e.Value == value));
                if (expressionName != null)
                    expressionName.Positions += (string.Format(",{0}", n + 1));
                else
                {
                    // Empty values never start a group, so they are dropped along with default
                    // ones.
                    if (!string.IsNullOrEmpty(value))
                        expressions.Add(new PositionExpressionSettingsDataContainerExpression() { Value = value, Positions = string.Format("{0}", n + 1) });
                }
            }
            This.Expression = expressions.ToArray();
            return This;
        }
        private void SyncControlsWithEditor()
        {
            var containers = mSampleTypeEditor.Containers;
            var editor = mSampleTypeEditor;
            // "All Plates" mode in Multiple plates view mode
            int containerNum = editor?.IsAllPlatesMode != true && mSampleTypeEditor?.Containers.Count != 1 ? 1 : 0;
            var displayedStrings = containers[containerNum][0].AsEnumerable().Select(p => p[0].GetValue<string>());
            _container.Summary = displayedStrings.TranslateInvariantListToCurrentCultureSummary();
        }
        private ContainerSelection ParseSettings(string value)
        {
            if (string.IsNullOrEmpty(value) || Context == null)
                return null;

            // Unreadable or empty content falls back to settings with no containers, leaving every
            // position at the default value.
            var settings = MtaSerializer.Deserialize<PositionExpressionSettingsData>(value) ?? new PositionExpressionSettingsData { Container = new PositionExpressionSettingsDataContainer[0] };
            var containers = CreateEmptyFeatureContainers();
                    
            // With several containers, common mode is forced off unless some stored entry has Num
            // -1; with one container the stored flag is used as is.
            bool useCommon = (containers.Count > 1 && (settings.Container == null || settings.Container.All(c => c.Num != -1))) ? false : settings.UseCommonContainer;
            foreach (var con in settings.Container ?? Enumerable.Empty<PositionExpressionSettingsDataContainer>())
            {
                // A single-container layout only takes entries numbered 1, matching how
                // CollectExpressions writes them.
                if (containers.Count == 1 && con.Num != 1)
                    continue;

                ParseSettings(con, containers, con.Num);
            }
            return new ContainerSelection(containers, useCommon);
        }
        private void ParseSettings(PositionExpressionSettingsDataContainer settings, FieldContainers containers, int num)
        {
            if (settings.Expression == null)
                return;

            // All Plates mode is considered 
            var containerNum = (containers.Count > 1) ? num == -1 ? 0 : num : 0;
            // Entries numbered beyond the containers built for the current context are ignored.
            if (containers.NumContainers <= containerNum)
                return;
            foreach (var expression in settings.Expression)
            {
                // Stored positions are 1-based and parsed with the invariant culture; with 96
                // positions, "3,97" writes index 2 and skips 97.
                int[] positions = CsvFormatter.ReadCsvToInts(expression.Positions, CultureInfo.InvariantCulture);
                for (int i = 0; i < positions.Length; i++)
                {
                    var n = positions[i];
                    var position = n - 1;
                    
                    if (containers.NumPositions < n)
                        continue;
                    
                    containers[containerNum][0][position][0] = new Point1D<String>(expression.Value, false);
                }
            }
        }

        private FieldContainers CreateEmptyFeatureContainers()
        {
            var layout = Context.Layout;
            var inputContainers = Context.Containers;
            // An extra container is added in front for all-plates mode only when there are several
            // inputs: 3 inputs give 4 containers, while 1 input gives 1.
            var containersCount = inputContainers.Count + (inputContainers.Count > 1 ? 1 : 0);
            // Each container holds one position per layout cell, e.g. 8 rows by 12 columns gives
            // 96.
            var positionsCount = layout.Height * layout.Width;
            var containers = new List<Container<string>>();
            for (int containerNum = 0; containerNum < containersCount; containerNum++)
            {
                containers.Add(CreateEmptyFeatureContainer(positionsCount));
            }
            return new FieldContainers(containers, new[] { "PositionExpressionsContainer" });
        }

        private Container<string> CreateEmptyFeatureContainer(int positionsCount)
        {
            return new Container<string>(new Matrix1D<string>(GetPositions(positionsCount)));
        }

        IEnumerable<Position1D<string>> GetPositions(int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return new Position1D<string>(DefaultExpressionValue);
            }
        }

        private void SyncControlsAndUpdateBinding()
        {
            // The summary is refreshed before the binding is written, so both reflect the same
            // control state.
            SyncControlsWithEditor();
            UpdateBinding();
        }
    }
}
