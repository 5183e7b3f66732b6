using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Series;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
    /// <summary>
    /// The base class for an editor to enter edit data that is bound to a property that can be associated with a PCM layout.
    /// </summary>
    public abstract class SeriesPanelBase<TBinding> : PanelEditor<TBinding, IProtocolContext>
        where TBinding : class, IBindingSourceBase
    {
        private static readonly string[] ContextProperties = new[] { "Layout", "Containers" };
        private bool _delayFocusUntilLoaded = false;
        private bool _inChangeContext;

        private ParamTableDetails _details;
        private ParamTableDetails Details
        {
            get => _details;
            set => _details = value;
        }

        protected abstract void SaveBoundValues();

        protected abstract void LoadBoundValues();

        /// <summary>
        /// The table editor is hosted by the "_container" container.
        /// </summary>
        protected readonly SeriesTableEditor _tableEditor = new SeriesTableEditor();

        protected SeriesPanelBase()
        {
            _container.Editor = _tableEditor;
            _tableEditor.Margin = new Thickness(2);
            _tableEditor.IncludePasteButton = true; // Adds a 2-column paste-able editor.

            _tableEditor.Loaded += OnSampleTypeEditorReady;
            _tableEditor.DataChanged += OnDataChanged;
        }

        #region DataChanged, _inChangeContext

        // For external context changes, defer resaving the data to the bound property.
        private void _changeContext(Action saveAction)
        {
            // If we're on the same thread, just do this
            if (Thread.CurrentThread == Dispatcher.Thread) saveAction();
            else Dispatcher.BeginInvoke(saveAction);
        }

        private void saveBoundValues()
        {
            SaveBoundValues();
            SetSummary();
        }

        protected void OnDataChanged(object sender, EventArgs e)
        {
            if (_inChangeContext) return;

            saveBoundValues();
        }

        #endregion

        #region Initialize

        public override void Initialize(string settings)
        {
            Details = ParamTableDetails.Parse(settings);

            Initialize();
            UpdateEditorContextualProperties();
        }

        #endregion

        #region Context changes

        public override void SetExternalContext(IExternalContext context)
        {
            base.SetExternalContext(context);
            UpdateEditorContextualProperties();
            _changeContext(SaveBoundValues); // Ensure bound data is updated if we switch protocols etc; even if no changes are made via our table editor.
        }

        protected override void HandleContextPropertyChanged(string propertyName)
        {
            if (!ContextProperties.Contains(propertyName)) return;

            UpdateEditorContextualProperties();
            _changeContext(SaveBoundValues);
        }

        /// <summary>
        /// The nasty little aspect of series editors is that they behave differently depending on the kind of protocol they're being used in.
        /// Consider that Series type and Group by parameters may or may not be part of the Layout. In this way, we can not simply bind SeriesEditor
        /// properties to one of those aspects of the protocol.
        /// </summary>
        protected void UpdateEditorContextualProperties()
        {
            if (Context == null) return;

            _changeContext(() =>
            {
                _inChangeContext = true; // Avoid recursion - Some of the the context properties are part of both the panel and dataset/measurements.
                UpdateTableEditorContext();
                LoadBoundValues();
                _inChangeContext = false;

                saveBoundValues();
                SetSummary();
            });
        }

        /// <summary>
        /// Update the editor's properties based on the current data context.
        /// </summary>
        protected virtual void UpdateTableEditorContext()
        {
            _tableEditor.UpdateContext(Details, Context.Layout, GetNumContainers());
        }

        private int GetNumContainers()
        {
            if (Context == null) return 1;

            // If LinkedLayout is true for the AMA parameter (i.e. "UsePlexContainers" for STRIPS), we'll *only* enter data for 1 series.
            // "Linked layout" refers to there being a relation between the layout and the container type. This means we only need 1 series editor.
            // It is never impacted by the actual container count.
            return Context.Measurements.UsePlexContainers ? 1 : Context.Containers.NumContainers;
        }

        #endregion

        #region IPanelEditor<ISeriesProperty> members

        protected override void OnBind()
        {
            // Bind IsReadOnly to the data binding source.
            var readOnlyBinding = new Binding(BindingSource.IsReadOnlyPropertyName)
            {
                Mode = BindingMode.OneWay,
                Source = BindingSource.Context
            };

            BindingOperations.SetBinding(_tableEditor, SeriesTableEditor.IsReadOnlyProperty, readOnlyBinding);
        }

        public override void ClearBinding()
        {
            base.ClearBinding();

            // Clear the IsReadOnly data binding.
            BindingOperations.ClearBinding(_tableEditor, SeriesTableEditor.IsReadOnlyProperty);
        }

        protected override void InvokeOpeningFocus()
        {
            if (_tableEditor.IsInitialized) _tableEditor?.FocusFirstCell();
            else _delayFocusUntilLoaded = true;
        }

        private void OnSampleTypeEditorReady(object sender, EventArgs e)
        {
            if (!_delayFocusUntilLoaded) return;

            _delayFocusUntilLoaded = false;
            _tableEditor.FocusFirstCell();
        }

        private void Initialize()
        {
            _tableEditor.InitializeCommonSettings(Details);
        }

        #endregion

        #region Common data manipulations for implementations to use...

        protected string[] DeserializeSampleData(string value)
        {
            if (value == null) return null;
            return value.Split(new []{ ',' });
        }

        protected string SerializeSampleData(string[] data)
        {
            return data.ConvertToCsv(CsvFormatter.Trimmed);
        }

        protected virtual void SetSummary()
        {
            var data = _tableEditor.GetRightColumnData().ConvertToCsv(CsvFormatter.Trimmed);

            // Remember to translate the invariant culture format back to the current culture at runtime.
            _container.Summary = string.IsNullOrEmpty(data) ? "N/A" : CsvFormatter.ConvertDoublesCsvCulture(data, CultureInfo.InvariantCulture, CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
