/*
 * Hosts the out-of-range label editor in a property-grid panel and moves the label between the
 * bound string value and the view model. Initialize parses the settings. Initialize,
 * SetExternalContext and OnBind each rebuild the view model, reload it from the binding source and
 * refresh the summary. OnSubmit serializes the view model back into the binding source. A view
 * model exists only once an external context is present, so the steps that use it check for null
 * first. Because each refresh builds a new view model, edits that have not been submitted are
 * replaced by the stored value.
 */
using System.Xml;

namespace NormeRex.Desktop.Editors
{
    public class OutOfRangePanel : PanelEditor<NormeRex.PlugIns.PropertyGrid.IBindingSource<string>,
                                               NormeRex.PlugIns.PropertyGrid.ITransformAnalysisContext>
    {
        #region Fields (4) 

        private readonly OutOfRangeEditor outOfRangeEditor;
        private readonly CurveFitSupport.TransformParser outOfRangePanelSettingsParser;
        /// <summary>
        /// Set by Initialize and read by CreateEditorViewModel and SaveEditorViewModel, so
        /// Initialize must run before a context arrives or a submit happens.
        /// </summary>
        private CurveFitSupport.OutOfRangeSettings settings;
        /// <summary>
        /// Null until an external context is available, and replaced on every refresh that has a
        /// context.
        /// </summary>
        private CurveFitSupport.OutOfRangeLabelViewModel editorViewModel;

        #endregion Fields 

        #region Constructors (1) 

        public OutOfRangePanel()
        {
            outOfRangePanelSettingsParser = new CurveFitSupport.TransformParser();
            outOfRangeEditor = new OutOfRangeEditor();
            // The container shows this control as the panel's editor.
            _container.Editor = OutOfRangeEditor;
        }

        #endregion Constructors 

        #region Properties (4) 

        private NormeRex.Desktop.Editors.OutOfRangeEditor OutOfRangeEditor
        {
            get
            {
                return outOfRangeEditor;
            }
        }

        private CurveFitSupport.TransformParser OutOfRangePanelSettingsParser
        {
            get
            {
                return outOfRangePanelSettingsParser;
            }
        }

        private CurveFitSupport.OutOfRangeSettings Settings
        {
            get
            {
                return settings;
            }

            set
            {
                settings = value;
            }
        }

        private CurveFitSupport.OutOfRangeLabelViewModel EditorViewModel
        {
            get
            {
                return editorViewModel;
            }

            set
            {
                editorViewModel = value;
            }
        }

        #endregion Properties 

        #region Methods (11) 

        // Public Methods (3) 

        public override bool ValidateCurrentValue(
            string propertyName,
            object value,
            XmlDocument document,
            out string errorMessage)
        {
            // With no view model yet, for example while the external context is still null, there
            // is nothing to validate.
            errorMessage = EditorViewModel == null ? null : EditorViewModel.GetValidationError();
            // A null or empty message counts as valid.
            return string.IsNullOrEmpty(errorMessage);
        }

        public override void Initialize(string settings)
        {
            Settings = OutOfRangePanelSettingsParser.ParseTransform(settings);
            RefreshEditor();
        }

        public override void SetExternalContext(NormeRex.PlugIns.PropertyGrid.IExternalContext context)
        {
            base.SetExternalContext(context);
            RefreshEditor();
        }

        // Protected Methods (2) 

        protected override void OnBind()
        {
            InitIsReadOnlyBinding();
            RefreshEditor();
        }
        protected override void OnSubmit()
        {
            // The base submit runs first; the label is then written back and the summary is
            // refreshed from the submitted state.
            base.OnSubmit();
            SaveEditorViewModel();
            UpdateSummary();
        }

        // Private Methods (5) 

        private NormeRex.Data.Xml.CurveFitOutOfRangeLabel DeserializeOutOfRangeLabel(string serializedLabel)
        {
            var result = NormeRex.Data.MatrixTransform.MtaSerializer
                                .Deserialize<NormeRex.Data.Xml.CurveFitOutOfRangeLabel>(serializedLabel);
            return result;
        }

        private void UpdateSummary()
        {
            // Without a view model the summary shows EmptyTextHolder.EmptyText.
            _container.Summary = EditorViewModel == null
                ? CurveFitSupport.EmptyTextHolder.EmptyText
                : EditorViewModel.GetDisplaySummary();
        }

        private void RefreshEditor()
        {
            // The view model must exist before it is loaded, and the summary reads the loaded
            // state, so the order of these three steps is fixed.
            CreateEditorViewModel();
            LoadEditorViewModel();
            UpdateSummary();
        }

        private void LoadEditorViewModel()
        {
            if (EditorViewModel == null)
            {
                return;
            }

            // With no binding source, EmptyTextHolder.EmptyText is deserialized instead. If
            // deserialization gives null, a new CurveFitOutOfRangeLabel is loaded, so LoadLabel
            // always receives an object.
            var label = DeserializeOutOfRangeLabel(BindingSource == null ? CurveFitSupport.EmptyTextHolder.EmptyText : BindingSource.Value)
                        ?? new NormeRex.Data.Xml.CurveFitOutOfRangeLabel();
            EditorViewModel.LoadLabel(label);
        }

        private void SaveEditorViewModel()
        {
            if (EditorViewModel == null)
            {
                return;
            }

            // The built label is serialized with the node name from Settings and replaces the
            // bound value.
            BindingSource.Value = NormeRex.Data.MatrixTransform.MtaSerializer.Serialize(
                EditorViewModel.BuildLabel(),
                Settings.NodeName);
        }

        // Other Methods (1) 

        private void CreateEditorViewModel()
        {
            // Without an external context nothing is created, and any existing view model is kept.
            if (Context == null)
            {
                return;
            }

            // The EvaluationContext combines this panel, the external context and the transform
            // index from Settings; the remaining settings pass straight into the fit context.
            var context = new CurveFitSupport.OutOfRangeFitContext(new NormeRex.Desktop.Editors.EvaluationContext(
                this,
                Context,
                Settings.UTransformIndex),
                Settings.FitMethod,
                Settings.FitExpression,
                Settings.NodeName,
                Settings.Defaults);
            EditorViewModel = new CurveFitSupport.OutOfRangeLabelViewModel(context);
            // Binding the control to the new view model switches the editor to the freshly loaded
            // state.
            OutOfRangeEditor.DataContext = EditorViewModel;
        }

        #endregion Methods 
    }
}
