/*
 * Shows a string value as a check box, with the configured true string meaning checked, the false
 * string meaning unchecked and any other value meaning neither. Initialize reads custom true and
 * false strings from a settings text, and SetupValueBinding binds Value to a property of a context
 * object, two-way only when writeable. Clicks on the template's check box write Value back through
 * SetCurrentValue. The _isInternalUpdate flag keeps that write from being pushed back into the
 * check box. Nothing is shown or edited unless the template holds a CheckBox part named
 * "CheckBox".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    [TemplatePart(Name = "CheckBox", Type = typeof(CheckBox))]
    public class CustomValuesCheckBox : Control, ICustomPropertyEditorControl
    {
        /// <summary>
        /// True only while CheckBoxOnChecked writes Value, so OnValueChanged does not refresh the
        /// check box from the control's own change.
        /// </summary>
        private bool _isInternalUpdate;
        private object _context;
        private string _valuePropertyName;
        /// <summary>
        /// Starts as false, so a template applied before SetupValueBinding shows a disabled check
        /// box.
        /// </summary>
        private bool _isWriteable;
        private CheckBox _checkBox;

        public static readonly DependencyProperty TrueValueProperty;
        public static readonly DependencyProperty FalseValueProperty;
        public static readonly DependencyProperty ValueProperty;

        static CustomValuesCheckBox()
        {
            TrueValueProperty = DependencyProperty.Register("TrueValue", typeof(string),
                                                            typeof(CustomValuesCheckBox),
                                                            new PropertyMetadata("true"));
            FalseValueProperty = DependencyProperty.Register("FalseValue", typeof(string),
                                                             typeof(CustomValuesCheckBox),
                                                             new PropertyMetadata("false"));
            // Only Value has a change callback, so changing TrueValue or FalseValue later does not
            // update the check box until Value changes or the template is applied again.
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(CustomValuesCheckBox),
                                                        new PropertyMetadata(null, OnValueChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomValuesCheckBox),
                                                     new FrameworkPropertyMetadata(typeof(CustomValuesCheckBox)));
        }

        public CustomValuesCheckBox()
        {
        }

        public string TrueValue
        {
            get { return GetValue(TrueValueProperty).ToString(); }
            set { SetValue(TrueValueProperty, value); }
        }

        public string FalseValue
        {
            get { return GetValue(FalseValueProperty).ToString(); }
            set { SetValue(FalseValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var obj = d as CustomValuesCheckBox;
            // Before the template is applied there is no check box to update; OnApplyTemplate
            // syncs it once the part exists.
            if (obj != null && obj._checkBox != null && !obj._isInternalUpdate)
            {
                obj.UpdateUi();
            }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detaches from the previous template's check box so that an old part no longer writes
            // Value after the control is re-templated.
            if (_checkBox != null)
            {
                _checkBox.Checked -= CheckBoxOnChecked;
                _checkBox.Unchecked -= CheckBoxOnChecked;
                _checkBox.IsChecked = default(bool?);
            }

            _checkBox = GetTemplateChild("CheckBox") as CheckBox;
            if (_checkBox != null)
            {
                // Read-only is enforced only through IsEnabled. SetupValueBinding also sets it
                // when a binding is set up after the template is applied.
                _checkBox.IsEnabled = _isWriteable;
                // Syncing before the handlers are attached keeps this initial IsChecked change
                // from raising Checked or Unchecked and writing Value back.
                UpdateUi();
                _checkBox.Checked += CheckBoxOnChecked;
                _checkBox.Unchecked += CheckBoxOnChecked;
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked, which map to TrueValue and FalseValue; a null
        /// IsChecked writes a null Value.
        /// </summary>
        private void CheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            string value = null;

            if (_checkBox.IsChecked.HasValue)
            {
                value = _checkBox.IsChecked.Value ? TrueValue : FalseValue;
            }

            _isInternalUpdate = true;
            // SetCurrentValue leaves any binding on Value in place, so a two-way binding carries
            // the new string to the source.
            SetCurrentValue(ValueProperty, value);
            _isInternalUpdate = false;
        }

        private void UpdateUi()
        {
            // Uses case-sensitive ordinal comparison, so with the default TrueValue "true", a
            // Value of "True" leaves the check box in neither state.
            if (Value == TrueValue)
                _checkBox.IsChecked = true;
            else if (Value == FalseValue)
                _checkBox.IsChecked = false;
            else
                _checkBox.IsChecked = default(bool?);
        }

        public void Initialize(string settings)
        {
            // Settings are semicolon-separated name and value pairs; a part whose start matches
            // neither name, ignoring case, has no effect.
            string[] parameters = settings.Split(new[] { ';' });
            for (int i = 0; i < parameters.Length; i++)
            {
                string parameter = parameters[i];
                if (parameter.StartsWith(TrueValueProperty.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Skips the name and one separator character, so "TrueValue=Y" (name length 9)
                    // gives Substring(10), which is "Y".
                    TrueValue = parameter.Substring(TrueValueProperty.Name.Length + 1);
                }
                if (parameter.StartsWith(FalseValueProperty.Name, StringComparison.OrdinalIgnoreCase))
                {
                    FalseValue = parameter.Substring(FalseValueProperty.Name.Length + 1);
                }
            }
        }

        public void SetExternalContext(IExternalContext externalContext)
        {
        }

        public void SetupValueBinding(object context, string valuePropertyName, bool isWriteable)
        {
            _context = context;
            _valuePropertyName = valuePropertyName;
            _isWriteable = isWriteable;
            if (_checkBox != null)
            {
                // Covers the case where the template was applied before this call; otherwise
                // OnApplyTemplate applies the flag.
                _checkBox.IsEnabled = _isWriteable;
            }

            if (_context != null && !string.IsNullOrEmpty(_valuePropertyName))
            {
                var binding = new Binding(_valuePropertyName)
                {
                    Mode = _isWriteable ? BindingMode.TwoWay : BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = _context,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };

                BindingExpressionBase bindingExpressionBase = BindingOperations.SetBinding(this, ValueProperty, binding);
            }
        }

        public void SetupSingleSelectionBinding(object context, string collectionPropertyName,
                                                string selectedIndexPropertyName)
        {
            throw new NotSupportedException("This binding type is not supported.");
        }

        public void ClearValueBinding()
        {
            _context = null;
            _valuePropertyName = "";
            // Only the field is reset; the check box keeps its IsEnabled state until the next
            // SetupValueBinding or template application.
            _isWriteable = true;

            BindingOperations.ClearBinding(this, ValueProperty);
        }

        /// <summary>
        /// Accepts every value and always returns a null error message.
        /// </summary>
        public bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
