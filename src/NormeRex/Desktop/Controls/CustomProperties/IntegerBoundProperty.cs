/*
 * Exposes an int-valued document property to the property grid with range checking, parallel to
 * the double version. The constructor casts the definition's double bounds to int and derives a
 * clamped default. The Value setter validates the range and consults external validators before
 * writing to the store, then raises the update event for every attempt and the acceptance event
 * only on success.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal sealed class IntegerBoundProperty : BoundPropertyBase<int>
    {
        private readonly PropertyMapperCore<int> _core;
        private readonly int _defaultValue;

        public IntegerBoundProperty(PropertyMapperCore<int> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));

            // Bounds are stored as double and cast to int, which truncates toward zero: a Min of
            // 2.7 becomes 2.
            MinValue = _property.MinSpecified ? (int)_property.Min : int.MinValue;
            MaxValue = _property.MaxSpecified ? (int)_property.Max : int.MaxValue;

            // Zero is clamped into the range: bounds 3..8 give 3, bounds -9..-4 give -4, and no
            // bounds give 0.
            _defaultValue = Math.Max(MinValue, Math.Min(0, MaxValue));
        }

        public int MinValue { get; }

        public int MaxValue { get; }

        public override int Value
        {
            get => _core.GetValue(_defaultValue);
            set
            {
                // Evaluation stops at the first failure, so TrySetValue runs only after the
                // validation passes, and the error text is whatever the failing call wrote into
                // _errorMessageOverride.
                HasError = !ValidateInput(value, out _errorMessageOverride) || !RaiseExternalValidationInvoked(value, out _errorMessageOverride) || !_core.TrySetValue(value);
                RaiseValueUpdated(value);

                if (!HasError)
                    RaiseValueAccepted(value);
            }
        }

        private bool ValidateInput(int value, out string errorMessage)
        {
            errorMessage = null;
            if (value < MinValue)
            {
                errorMessage = $"Value is below the minimum ({MinValue})";
                return false;
            }

            if (value > MaxValue)
            {
                errorMessage = $"Value is above the maximum ({MaxValue})";
                return false;
            }

            if (!RaiseExternalValidationInvoked(value, out errorMessage))
            {
                return false;
            }

            return true;
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(int);

        public override string PropertyTypeDescription => "Int32";

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // The pattern test requires a boxed int exactly; a boxed long or double is dropped
            // without an error.
            if (value is int)
            {
                var actual = (int)value;
                Value = actual;
            }
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
