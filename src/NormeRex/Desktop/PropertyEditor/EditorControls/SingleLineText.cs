/*
 * Edits one string property of an external object through a drop-down. SetupValueBinding stores
 * the object, property name and writeability, then binds the Value dependency property to that
 * property, two-way when writable and one-way otherwise. Every Value change copies the text, or a
 * placeholder when it is empty, into the container's Summary, which the closed box shows.
 * Initialize sets the container's label from the settings string, and opening the drop-down
 * focuses the template's text box. ClearValueBinding drops the stored context and removes the
 * binding.
 */
namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Xml;
    using NormeRex.Desktop.PropertyEditor.Annotations;
    using NormeRex.PlugIns.Interfaces.Desktop;

    [TemplatePart(Name = "ValueTextBox", Type = typeof(TextBox))]
    public class SingleLineText : PanelCustomPropertyEditorControlBase
    {
        private object _context;
        private string _valuePropertyName;
        private bool _isWriteable;
        private TextBox _valueTextBox;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(string), typeof(SingleLineText), new PropertyMetadata(null, OnValueChanged));

        static SingleLineText()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SingleLineText), new FrameworkPropertyMetadata(typeof(SingleLineText)));
        }

        public SingleLineText()
        {
        }

        /// <summary>
        /// Swaps in the private container type so Label and IsReadOnly are bindable alongside
        /// Summary.
        /// </summary>
        protected override DataContainerBase SetupDataContainer() => new DataContainer();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no text box part of that name, the field stays null and focus
            // requests do nothing.
            _valueTextBox = GetTemplateChild("ValueTextBox") as TextBox;
        }

        public override void Initialize(string settings)
        {
            ((DataContainer)_container).Label = $"{settings}: ";
        }

        public override void SetExternalContext(IExternalContext externalContext)
        {
        }

        public override void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _isWriteable = isWriteable;
            _valuePropertyName = valuePropertyName;
            _context = context;

            // Reads the three fields just assigned, so they must be set before this call.
            ApplyTextBoxBindings();
            ((DataContainer)_container).IsReadOnly = !isWriteable;
        }

        public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
            => throw new NotSupportedException("This binding type is not supported.");

        public override void ClearValueBinding()
        {
            _context = null;
            _valuePropertyName = "";
            _isWriteable = true;

            RemoveTextBoxBindings();
        }

        public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        public override void InvokeOpeningFocus()
        {
            // Null-conditional because this can run before OnApplyTemplate has found the text box.
            _valueTextBox?.Focus();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = (SingleLineText)d;
            // Null and empty both show the placeholder, so the summary is never blank; any other
            // value is shown as it is.
            self._container.Summary = string.IsNullOrEmpty(self.Value)
                ? "(Not specified...)"
                : self.Value;
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private void ApplyTextBoxBindings()
        {
            // Without a source object or a property path there is nothing to bind, so the method
            // returns without creating a binding.
            if (_context == null || string.IsNullOrEmpty(_valuePropertyName))
            {
                return;
            }
            // The PropertyChanged trigger pushes every keystroke to the source in two-way mode,
            // and the validation flags let exceptions and IDataErrorInfo errors from the source
            // show on this control.
            var binding = new Binding(_valuePropertyName)
            {
                Mode = _isWriteable
                    ? BindingMode.TwoWay
                    : BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = _context,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        private void RemoveTextBoxBindings()
        {
            BindingOperations.ClearBinding(this, ValueProperty);
        }

        private class DataContainer : DataContainerBase
        {
            private string _label;
            private bool _isReadOnly;

            public string Label
            {
                get => _label;
                set
                {
                    if (_label == value)
                    {
                        return;
                    }
                    _label = value;
                    RaisePropertyChanged(nameof(Label));
                }
            }

            public bool IsReadOnly
            {
                get => _isReadOnly;
                set
                {
                    _isReadOnly = value;
                    RaisePropertyChanged(nameof(IsReadOnly));
                }
            }
        }
    }
}
