/*
 * A WPF control that edits a string value through a templated check box. Value counts as checked
 * when it equals TrueValue, unchecked when it equals FalseValue, and indeterminate for anything
 * else. The host calls Initialize with a settings string and then Bind with a binding source.
 * Bindings attach in Bind or in OnApplyTemplate, whichever runs once both the check box and the
 * source exist. Clicks write TrueValue or FalseValue back into Value, and the _internalChange flag
 * stops that write from being echoed back to the check box. ClearBinding detaches everything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using NormeRex.Desktop.Tools.Converters;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors;

[TemplatePart(Name = "CheckBox", Type = typeof(CheckBox))]
public class CustomValuesCheckBox : Control, IPropertyEditor
{
    /// <summary>
    /// Set while the control writes Value itself, so OnValueChanged does not push the value back
    /// into the check box.
    /// </summary>
    private bool _internalChange;

    public static readonly DependencyProperty TrueValueProperty =
        DependencyProperty.Register(nameof(TrueValue), typeof(string), typeof(CustomValuesCheckBox),
            new PropertyMetadata("true"));

    public static readonly DependencyProperty FalseValueProperty =
        DependencyProperty.Register(nameof(FalseValue), typeof(string), typeof(CustomValuesCheckBox),
            new PropertyMetadata("false"));

    /// <summary>
    /// Changes arriving from the binding or from outside code refresh the check box through
    /// OnValueChanged.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(string), typeof(CustomValuesCheckBox),
            new PropertyMetadata(null, OnValueChanged));

    static CustomValuesCheckBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomValuesCheckBox),
            new FrameworkPropertyMetadata(typeof(CustomValuesCheckBox)));
    }

    private IBindingSource BindingSource { get; set; }
    private CheckBox CheckBox { get; set; }

    public string TrueValue
    {
        get => GetValue(TrueValueProperty).ToString();
        set => SetValue(TrueValueProperty, value);
    }

    public string FalseValue
    {
        get => GetValue(FalseValueProperty).ToString();
        set => SetValue(FalseValueProperty, value);
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        CustomValuesCheckBox checkBox = d as CustomValuesCheckBox;
        // Returns early before the template is applied, because OnApplyTemplate syncs the check
        // box then, and also when the change came from the check box itself.
        if (checkBox?.CheckBox == null || checkBox._internalChange)
        {
            return;
        }

        checkBox.UpdateEditor();
    }

    public string Value
    {
        get => GetValue(ValueProperty)?.ToString();
        set => SetValue(ValueProperty, value);
    }

    /// <summary>
    /// Detaches the handlers from any previous template's check box and resets it to indeterminate.
    /// For the new check box, the handlers are attached only after UpdateEditor, so the initial
    /// sync does not write back into Value.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        if (CheckBox != null)
        {
            CheckBox.Checked -= CheckBoxOnChecked;
            CheckBox.Unchecked -= CheckBoxOnChecked;
            CheckBox.IsChecked = null;
        }

        CheckBox = GetTemplateChild("CheckBox") as CheckBox;
        if (CheckBox != null)
        {
            SetIsReadOnlyBinding();
            SetValueBinding();
            UpdateEditor();
            CheckBox.Checked += CheckBoxOnChecked;
            CheckBox.Unchecked += CheckBoxOnChecked;
            SetIsReadOnlyBinding();
        }
    }

    private void CheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
    {
        var newValue = (string)null;
        if (CheckBox.IsChecked.HasValue)
        {
            newValue = CheckBox.IsChecked.Value ? TrueValue : FalseValue;
        }

        // SetCurrentValue keeps the two-way binding in place while still pushing the new value to
        // the source.
        _internalChange = true;
        SetCurrentValue(ValueProperty, newValue);
        _internalChange = false;
    }

    private void UpdateEditor()
    {
        // With the defaults, "true" gives checked, "false" gives unchecked, and null or "yes"
        // gives indeterminate. The comparison is ordinal and case-sensitive, so "True" is
        // indeterminate.
        if (Value != TrueValue && Value != FalseValue)
        {
            CheckBox.IsChecked = null;
        }
        else
        {
            CheckBox.IsChecked = Value == TrueValue;    
        }
    }

    /// <summary>
    /// Splits settings on ';'. A part that starts with a property name (case-insensitive) sets that
    /// property to the text after the name and one separator character. For example,
    /// "TrueValue=Y;FalseValue=N" sets TrueValue to "Y" and FalseValue to "N". Parts matching
    /// neither name are ignored, and a null settings string throws on Split.
    /// </summary>
    public void Initialize(string settings)
    {
        string[] parameters = settings.Split(new[] { ';' });
        for (var index = 0; index < parameters.Length; index++)
        {
            string parameter = parameters[index];
            if (parameter.StartsWith(TrueValueProperty.Name, StringComparison.OrdinalIgnoreCase))
            {
                TrueValue = parameter.Substring(TrueValueProperty.Name.Length + 1);
            }

            if (parameter.StartsWith(FalseValueProperty.Name, StringComparison.OrdinalIgnoreCase))
            {
                FalseValue = parameter.Substring(FalseValueProperty.Name.Length + 1);
            }
        }
    }

    /// <summary>
    /// A source that is not an IBindingSource leaves BindingSource null, so both Set helpers do
    /// nothing. If the template is not applied yet, OnApplyTemplate creates the bindings later.
    /// </summary>
    public void Bind(IBindingSourceBase source)
    {
        BindingSource = source as IBindingSource;
        if (CheckBox == null)
        {
            return;
        }

        SetIsReadOnlyBinding();
        SetValueBinding();
    }

    private void SetValueBinding()
    {
        if (BindingSource == null)
        {
            return;
        }

        // Two-way with the PropertyChanged trigger, so each click updates the source at once and
        // validation errors are reported on this control.
        var valueBinding = new Binding(BindingSource.ValuePropertyName)
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Source = BindingSource.Context,
            ValidatesOnExceptions = true,
            ValidatesOnDataErrors = true,
            NotifyOnValidationError = true
        };
        var binding = BindingOperations.SetBinding(this, ValueProperty, valueBinding);
    }

    private void SetIsReadOnlyBinding()
    {
        if (BindingSource == null)
        {
            return;
        }

        // Through the inverting converter, the check box is enabled only while the source's
        // read-only property is false.
        var isReadOnlyBinding = new Binding(BindingSource.IsReadOnlyPropertyName)
        {
            Mode = BindingMode.OneWay,
            Source = BindingSource.Context,
            Converter = new BooleanOppositeConverter()
        };
        var binding = BindingOperations.SetBinding(CheckBox, IsEnabledProperty, isReadOnlyBinding);
    }

    public void ClearBinding()
    {
        BindingSource = null;
        // The flag stays set while Value falls back to its default, so clearing does not drive the
        // check box.
        _internalChange = true;
        ClearIsReadOnlyBinding();
        ClearValueBinding();
        _internalChange = false;
    }

    private void ClearValueBinding()
    {
        BindingOperations.ClearBinding(this, ValueProperty);
    }

    private void ClearIsReadOnlyBinding()
    {
        if (CheckBox != null)
        {
            BindingOperations.ClearBinding(CheckBox, IsEnabledProperty);
        }
    }

    /// <summary>
    /// Accepts every value and never produces an error message.
    /// </summary>
    public bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
    {
        errorMessage = null;
        return true;
    }

    public void SetExternalContext(IExternalContext context)
    {
    }
}
