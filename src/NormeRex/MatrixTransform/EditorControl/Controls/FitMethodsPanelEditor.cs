/*
 * Hosts a FitMethodsEditor in a property panel and connects it to two string bindings: the first
 * holds the weighting CSV and the second the serialized Method elements. OnBind loads both into
 * the editor. Each checkbox click comes back through UpdateSource, which rebuilds a BestFitSearch
 * from the ticked items, writes both bindings and refreshes the one-line summary.
 * ListBoxCheckableItem is the item type of both lists, and its change notifications let the
 * checkboxes follow ticks set in code.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Editors;
using NormeRex.PlugIns.PropertyGrid;


namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    public class FitMethodsPanelEditor : PanelEditor<ICompositeBinding, ITransformAnalysisContext>
    {
        private readonly FitMethodsEditor _fwEditor;

        /// <summary>
        /// The binding order is fixed: index 0 is the weights and index 1 the methods; either
        /// property is null when there is no binding source or the entry isn't a string source.
        /// </summary>
        private IBindingSource<string> WeightsSource => BindingSource?.Bindings[0] as IBindingSource<string>;
        private IBindingSource<string> MethodsSource => BindingSource?.Bindings[1] as IBindingSource<string>;

        static FitMethodsPanelEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FitMethodsPanelEditor),
                new FrameworkPropertyMetadata(typeof(FitMethodsPanelEditor)));
        }


        public FitMethodsPanelEditor()
        {
            _fwEditor = new FitMethodsEditor();
            // The editor's UpdateSource event is the only path by which ticks reach the bindings.
            _container.Editor = _fwEditor;

            _fwEditor.UpdateSource += FwEditorOnUpdateSource;
        }

        /// <summary>
        /// Example: with methods A and B ticked and weighting 1/x, the summary reads "A, B
        /// (Weighting: 1/x)".
        /// </summary>
        private void UpdateSummary()
        {
            var methodsSep = ", ";
            var methods = _fwEditor.FitMethodList.Where(x => x.IsChecked)
                    .Select(x => x.DisplayName);
            string methodsResult = string.Join(methodsSep, methods);

            var weightingSep = ", ";
            var weights = _fwEditor.WeightingList.Where(x => x.IsChecked)
                    .Select(x => x.DisplayName);
            var weightsResult = string.Join(weightingSep, weights);

            _container.Summary = methodsResult + " (Weighting: "+ weightsResult +")";
        }

        private void FwEditorOnUpdateSource(object sender, EventArgs eventArgs)
        {
            UpdateValue();
        }
        private void UpdateValue()
        {
            // Without a binding there is nowhere to write, so the summary is left unchanged as
            // well.
            if (BindingSource == null) return;

            var bfs = new BestFitSearch();

            var methods = _fwEditor.FitMethodList.Where(x => x.IsChecked)
                    .Select(x=> new Method { FactoryName = x.FactoryName, DisplayName = x.DisplayName});

            bfs.Method = methods.ToArray();

            var weights = _fwEditor.WeightingList.Where(x => x.IsChecked)
                .Select(x => x.FactoryName);
            // Factory names joined with bare commas, the form that SetData splits when it reads
            // the value back.
            bfs.WeightCSV = string.Join(",", weights);

            // The flag is held true only while the two binding values are written.
            _suppressUpdateValue = true;
            WeightsSource.Value = bfs.WeightCSV;
            MethodsSource.Value = GetMethodsFromBestFitSearch(bfs);
            _suppressUpdateValue = false;

            UpdateSummary();
        }

        /// <summary>
        /// Keeps the text from the first Method element up to the closing BestFitSearch tag, the
        /// fragment that BuildBestFitSearchString wraps again later. Example: "&lt;BestFitSearch
        /// ...&gt;&lt;Method .../&gt;&lt;Method .../&gt;&lt;/BestFitSearch&gt;" yields "&lt;Method
        /// .../&gt;&lt;Method .../&gt;".
        /// </summary>
        private static string GetMethodsFromBestFitSearch(BestFitSearch bfs)
        {
            var bfsSerialized = ModelSerializer.SerializeToString(bfs);
            int startMethods = bfsSerialized.IndexOf("<Method ");
            int endMethods = bfsSerialized.IndexOf("</BestFitSearch>");

            return bfsSerialized.Substring(startMethods, endMethods - startMethods);
        }

        protected override void OnBind()
        {
            // Runs before the null check, so the read-only binding is set up even without a
            // binding source.
            InitIsReadOnlyBinding();
            if (BindingSource == null) return;

            // Loads the stored values into the checkboxes first, so the summary is built from the
            // updated ticks.
            _fwEditor.SetData(WeightsSource.Value, MethodsSource.Value);

            UpdateSummary();
        }

        public override void ClearBinding()
        {
            base.ClearBinding();
            // Also drops the IsEnabled binding on this panel.
            BindingOperations.ClearBinding(this, IsEnabledProperty);
        }

        /// <summary>
        /// Checkbox row model holding a label, the factory name used in stored values, and a tick;
        /// the notifications let bound checkboxes follow ticks that SetData sets in code.
        /// </summary>
        public sealed class ListBoxCheckableItem : INotifyPropertyChanged
        {
            #region Fields

            private bool _isChecked;
            private string _displayName;
            private string _factoryName;

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="ListBoxCheckableItem"/> class.
            /// </summary>
            /// <param name="displayName">The display name of the checkbox item.</param>
            /// <param name="factoryName">The factory name of the checkbox item.</param>
            /// <param name="isChecked">Whether the checkbox item is checked initially.</param>
            public ListBoxCheckableItem(string displayName, string factoryName, bool isChecked = false)
            {
                DisplayName = displayName;
                FactoryName = factoryName;
                IsChecked = isChecked;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets or sets a value indicating whether this the item is checked.
            /// </summary>
            /// <value>
            /// 	<c>true</c> if this checkbox is checked; otherwise, <c>false</c>.
            /// </value>
            public bool IsChecked
            {
                get { return _isChecked; }
                set
                {
                    // The setter has no equality check, so every assignment raises the
                    // notification, even when the value is unchanged.
                    _isChecked = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Gets or sets the display name.
            /// </summary>
            /// <value>
            /// The display name.
            /// </value>
            public string DisplayName
            {
                get { return _displayName; }
                set
                {
                    _displayName = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Gets or sets the factory name.
            /// </summary>
            /// <value>
            /// The factory name.
            /// </value>
            public string FactoryName
            {
                get { return _factoryName; }
                set
                {
                    _factoryName = value;
                    OnPropertyChanged();
                }
            }

            #endregion

            #region Events

            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged()
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }

            #endregion
        }
    }
}
