/*
 * Presents several string properties as a single value. Reading returns the first child's value
 * and writing pushes the value to every child. Each write is then checked against the optional
 * regex pattern from the binding definition. ValueUpdated is raised on every write, but
 * ValueAccepted only when both this regex and all children report no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties;

internal sealed class MultiBoundProperty : BoundPropertyBase<string>
{
    private readonly List<StringBoundProperty> _properties;
    private readonly string? _validationRegexPattern;

    public MultiBoundProperty(IEnumerable<StringBoundProperty> properties,
        BindingsCategoryProperty property,
        XmlDocument xmlDocument, BindingsCategory category)
        : base(property, xmlDocument, category)
    {
        _properties = new List<StringBoundProperty>(properties);
        _validationRegexPattern = property.RegEx;
        // Taken from the same binding definition as the pattern.
        _errorMessageOverride = property.RegExErrorMessage;
    }

    public override string? Value
    {
        // Null when there are no children.
        get => _properties.FirstOrDefault()?.Value;
        set
        {
            _properties.ForEach(p => p.Value = value);
            // A null value is matched as "", and an empty or null pattern gives no error. For
            // example, pattern ^\d+$ with "12a" sets HasError to true.
            HasError = !string.IsNullOrEmpty(_validationRegexPattern) && !Regex.IsMatch(value ?? "", _validationRegexPattern);
            RaiseValueUpdated(value!);
            // ValueAccepted needs this regex to pass and every child to be free of errors after
            // taking the value.
            if (!HasError)
            {
                if (_properties.All(p => !p.HasError))
                {
                    RaiseValueAccepted(value!);
                }
            }

            // Raised last, after the update and accept events.
            RaisePropertyChanged(nameof(Value));
        }
    }

    public override Type PropertyType => typeof(CustomClassEditorMarker);

    public override string PropertyTypeDescription => CustomControlClass;

    public override object GetValue()
    {
        return Value!;
    }

    public override void SetValue(object value)
    {
        // not used
    }

    /// <summary>
    /// As <see cref="Value" />, the first child's stored text.
    /// </summary>
    public override string GetValueSerialized()
    {
        // Null when there are no children.
        return _properties.FirstOrDefault()?.GetValueSerialized();
    }
}
