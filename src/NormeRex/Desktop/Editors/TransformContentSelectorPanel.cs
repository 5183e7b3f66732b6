/*
 * Edits a string property that holds serialized TransformContentReportContent items, showing them
 * in an embedded TransformContentSelector. On setup, the panel deserializes the bound string and
 * passes the items to the selector, together with the analysis context and a report index. It
 * serializes the items back into the binding whenever the selector's collection changes. Loading
 * waits until the binding source, the context and a non-negative index are all present, and it
 * repeats when settings, the external context or the "Mta" context property change. The read-only
 * state flows one way into the selector's CanEdit through an inverted boolean binding.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Tools.Converters;
using NormeRex.PlugIns.PropertyGrid;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.Desktop.Editors
{
    public class TransformContentSelectorPanel : PanelEditor<IBindingSource<string>, ITransformAnalysisContext>
    {
        /// <summary>
        /// Element name given to the serializer for each item written back to the bound string.
        /// </summary>
        private const string ElementName = "Content";
        private readonly TransformContentSelector _selector;
        /// <summary>
        /// A value of -1 means no usable index, so InitializeContentSelector does nothing until
        /// Initialize parses a valid one.
        /// </summary>
        private int _reportIndex;

        static TransformContentSelectorPanel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TransformContentSelectorPanel), new FrameworkPropertyMetadata(typeof(TransformContentSelectorPanel)));
        }

        public TransformContentSelectorPanel()
        {
            _selector = new TransformContentSelector();
            _reportIndex = -1;

            _container.Editor = _selector;
            // Each change to the selector's items immediately overwrites BindingSource.Value with
            // the newly serialized items.
            _selector.ItemCollectionChanged += OnItemCollectionChanged;
        }

        private void OnItemCollectionChanged()
        {
            UpdateValue();
        }

        private void InitializeContentSelector()
        {
            // Because this guard silently skips, callers may run Initialize and SetExternalContext
            // in either order, and whichever call finds all three present does the load.
            if (BindingSource == null || Context == null || _reportIndex < 0) { return; }

            _selector.ContentSelectorContext.InitData(Context, _reportIndex, DeserializeContent());

            UpdateSummary();
        }

        private void UpdateValue()
        {
            BindingSource.Value = SerializeContent();
        }

        private string SerializeContent()
        {
            return MtaSerializer.SerializeItems(_selector.ContentSelectorContext.GetData(), ElementName);
        }

        private TransformContentReportContent[] DeserializeContent()
        {
            return MtaSerializer.DeserializeItems<TransformContentReportContent>(BindingSource.Value);
        }

        private void UpdateSummary()
        {
            _container.Summary = _selector.ContentSelectorContext.GetSummary();
        }

        public override void Initialize(string settings)
        {
            // Settings must be exactly "ReportIndex=" followed by digits: "ReportIndex=3" gives 3,
            // while "ReportIndex=x" or any extra text fails to match, leaves the group empty, and
            // yields -1.
            var match = Regex.Match(settings, "^ReportIndex=(?<idx>\\d+)$");
            var content = match.Groups["idx"].Value;

            // A digit string too large for Int32 also fails TryParse and falls back to -1.
            _reportIndex = Int32.TryParse(content, out int idx) ? idx : -1;

            InitializeContentSelector();
        }

        public override void SetExternalContext(IExternalContext context)
        {
            base.SetExternalContext(context);
            InitializeContentSelector();
        }

        protected override void HandleContextPropertyChanged(string propertyName)
        {
            // Context changes are ignored while the base class has _suppressUpdateValue set.
            if (_suppressUpdateValue) { return; }

            if (propertyName == "Mta")
            {
                InitializeContentSelector();
            }
        }

        protected override void OnBind()
        {
            BindIsReadOnly();
        }

        private void BindIsReadOnly()
        {
            // IsReadOnly true becomes CanEdit false on the selector, and the update runs only from
            // source to target.
            var binding = new Binding(BindingSource.IsReadOnlyPropertyName)
            {
                Mode = BindingMode.OneWay,
                Source = BindingSource.Context,
                Converter = new BooleanOppositeConverter()
            };

            BindingOperations.SetBinding(_selector, TransformContentSelector.CanEditProperty, binding);
        }

        public override void ClearBinding()
        {
            base.ClearBinding();
            // The CanEdit binding set in BindIsReadOnly is removed here, after the base class
            // clears its own bindings.
            BindingOperations.ClearBinding(_selector, TransformContentSelector.CanEditProperty);
        }
    }
}
