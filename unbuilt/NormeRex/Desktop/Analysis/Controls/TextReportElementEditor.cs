/*
 * Edits a string property of a bound object through an embedded MacrosEditorControl.
 * SetupDataContainer creates the macros view model, subscribes to its changes and wraps the
 * control in a DataContainer. SetupValueBinding then records the target object, the property name
 * and whether it is writeable, and loads the property's current text into the view model. Whenever
 * the view model's ArgumentsString changes, the container summary is refreshed and, if writeable,
 * the text is written back to the property by reflection. SetupValueBinding reads through
 * _macrosEditor.ViewModel, so the data container setup is expected to run first.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using NormeRex.Common.Desktop;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.Analysis.Controls
{
    public class TextReportElementEditor
        : PanelCustomPropertyEditorControlBase
    {
        /// <summary>
        /// Binding target set by SetupValueBinding and cleared by ClearValueBinding; while it is
        /// null, writes back are skipped.
        /// </summary>
        protected object _context;
        protected string _valuePropertyName;
        protected bool _isWriteable;

        static TextReportElementEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(TextReportElementEditor)
                , new FrameworkPropertyMetadata(typeof(TextReportElementEditor)));
        }

        protected readonly MacrosEditorControl _macrosEditor = new MacrosEditorControl();

        public TextReportElementEditor()
        {
        }

        protected override DataContainerBase SetupDataContainer()
        {
            MacrosEditorViewModel viewModel = new MacrosEditorViewModel(string.Empty, FolderSavePath.ProtocolOnly, typeof(string));
            _macrosEditor.DataContext = viewModel;

            // Every edit of the argument text flows back to the bound property through this
            // handler.
            viewModel.PropertyChanged += VmOnPropertyChanged;

            return new DataContainer(_macrosEditor);
        }

        private void VmOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(MacrosEditorViewModel.ArgumentsString))
            {
                SummarizeArguments();
                // The summary is refreshed even when the binding is read-only; only the write back
                // depends on _isWriteable.
                SetBoundValue();
            }
        }

        private void SummarizeArguments()
        {
            _container.Summary = _macrosEditor.ViewModel.ArgumentsString;
        }

        protected void SetBoundValue()
        {
            if (_isWriteable)
            {
                SetValue(_context, _valuePropertyName, _macrosEditor.ViewModel.ArgumentsString);
            }
        }

        /// <summary>
        /// A missing context, an empty name or an unknown property name make this a silent no-op,
        /// so edits made before binding are dropped.
        /// </summary>
        protected void SetValue(object context, string valuePropertyName, string value)
        {
            if (context == null || string.IsNullOrEmpty(valuePropertyName))
            {
                return;
            }
            PropertyInfo valuePropertyInfo = context.GetType().GetProperty(valuePropertyName);
            if (valuePropertyInfo == null)
            {
                return;
            }
            //Try to avoid spamming undo service.
            if ((string)valuePropertyInfo.GetValue(context, null) != value)
            {
                valuePropertyInfo.SetValue(context, value, null);
            }
        }

        public override void Initialize(string settings)
        {
        }

        public override void SetExternalContext(IExternalContext externalContext)
        {
        }

        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _isWriteable = isWriteable;
            _valuePropertyName = valuePropertyName;
            _context = context;

            // GetValue returns null when there is no context or name, so in that case the editor
            // starts from null text.
            string value = GetValue<string>(_context, _valuePropertyName);
            _macrosEditor.ViewModel.ArgumentsString = value;
        }

        protected T GetValue<T>(object context, string valuePropertyName)
            where T : class
        {
            if (context != null)
            {
                if (!string.IsNullOrEmpty(valuePropertyName))
                {
                    return ReflectionHelper.GetPropertyValue<T>(context, valuePropertyName);
                }
            }
            return default(T);
        }
        /// <summary>
        /// This editor supports only single value bindings.
        /// </summary>
        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
        {
            throw new System.NotSupportedException("");
        }

        public override void ClearValueBinding()
        {
            // Writeable resets to true, but with a null context SetValue returns early, so nothing
            // is written until the next binding.
            _isWriteable = true;
            _valuePropertyName = null;
            _context = null;
        }

        /// <summary>
        /// Any text is accepted; no validation is done here.
        /// </summary>
        public override bool ValidateCurrentValue(string propertyName, object value, System.Xml.XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        public override void InvokeOpeningFocus()
        {
            _macrosEditor.SetFocusToTextBox();
        }

        protected class DataContainer
            : DataContainerBase
        {
            public DataContainer(MacrosEditorControl macrosEditor)
            {
                MacrosEditor = macrosEditor;
            }

            public MacrosEditorControl MacrosEditor
            {
                get;
                private set;
            }
        }
    }
}
