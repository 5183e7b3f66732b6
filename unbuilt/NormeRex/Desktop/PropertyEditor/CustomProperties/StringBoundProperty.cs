/*
 * Binds a string from a PropertyMapperCore as an editable property, checking each new value
 * against an optional regular expression and an external validation event before writing it to the
 * core. Reads and writes pass through a DelayedBoundPropertySetter, which is given the validating
 * action.
 */
using System;
using System.Text.RegularExpressions;
using NormeRex.Common.Models;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    internal class StringBoundProperty : BoundPropertyBase
    {
        private readonly PropertyMapperCore<string> _core;
        private readonly string _validationRegex;
        private readonly DelayedBoundPropertySetter<string> _delayedProperty;

        /// <summary>
        /// The base constructor runs before the null check, so it receives a null property and
        /// document when core is null.
        /// </summary>
        public StringBoundProperty(PropertyMapperCore<string> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            _core = core;
            _validationRegex = _property.RegEx;
            // The checks short-circuit, so the core is written only after the regex and the
            // external validation both pass. ValueUpdated is raised for every value and
            // ValueAccepted only when there is no error.
            Action<string> a = v => {
                HasError = !ValidateWithRegex(v) ||
                           !RaiseExternalValidationInvoked(v, out _errorMessageOverride) ||
                           !_core.TrySetValue(v);
                RaiseValueUpdated(v);
                if (!HasError) RaiseValueAccepted(v);
            };
            _delayedProperty = new DelayedBoundPropertySetter<string>((string)core.GetValue(""), a);
        }

        public string Value
        {
            get { return _delayedProperty.Value; }
            set { _delayedProperty.Value = value; }
        }

        /// <summary>
        /// An empty pattern accepts everything and null is tested as "". IsMatch is unanchored, so
        /// the pattern \d accepts "a1".
        /// </summary>
        private bool ValidateWithRegex(string value)
        {
            if (String.IsNullOrEmpty(_validationRegex)) return true;
            return Regex.IsMatch(value ?? "", _validationRegex);
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(string);

        public override string PropertyTypeDescription => "String";

        public override object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Non-string values become null.
        /// </summary>
        public override void SetValue(object value)
        {
            Value = value as string;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
