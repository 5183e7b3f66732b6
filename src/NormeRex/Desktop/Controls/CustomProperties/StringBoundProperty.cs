/*
 * Exposes a string document property to the property grid, validated first by external validators
 * and then by an optional regular expression from the property definition. Input that fails
 * validation is kept locally so the editor keeps showing it. Once a value is accepted, the getter
 * reads from the store again.
 */
using System;
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class StringBoundProperty : BoundPropertyBase<string>
    {
        private readonly PropertyMapperCore<string> _core;
        private readonly string _validationRegex;

        /// <summary>
        /// This holds the rejected input while HasError is set; it is null otherwise, which makes
        /// the getter fall through to the stored value.
        /// </summary>
        private string _currentValue;

        public StringBoundProperty(PropertyMapperCore<string> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _validationRegex = _property.RegEx;
        }

        public override string Value
        {
            // If nothing is stored, the core is given an empty string as its fallback.
            get => _currentValue ?? _core.GetValue(string.Empty);
            set
            {
                SetCoreValue(value);
                // On success the field is cleared, so the bound editor re-reads the stored value
                // when the change notification below fires.
                _currentValue = HasError ? value : null;
                RaisePropertyChanged(nameof(Value));
            }
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(string);

        public override string PropertyTypeDescription => "String";

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            Value = value as string;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }

        private void SetCoreValue(string value)
        {
            // Unlike the numeric properties, external validation runs before the local regex
            // check, and the store is written only if both pass.
            HasError = !RaiseExternalValidationInvoked(value, out _errorMessageOverride) || !ValidateWithRegex(value) || !_core.TrySetValue(value);
            RaiseValueUpdated(value);

            if (HasError)
                return;

            RaiseValueAccepted(value);
        }

        private bool ValidateWithRegex(string value)
        {
            if (!string.IsNullOrEmpty(_validationRegex))
            {
                // Null is tested as an empty string, and IsMatch is unanchored: the pattern \d+
                // accepts "ab1" unless ^ and $ are added.
                return Regex.IsMatch(value ?? string.Empty, _validationRegex);
            }

            return true;
        }

    }
}
