/*
 * Exposes a double-valued document property to the property grid with range checking. The
 * constructor reads optional bounds from the property definition and derives a default from them.
 * The Value setter runs the range check, then external validators, then the store, records the
 * outcome in HasError and raises update and acceptance events. GetValue and SetValue adapt Value
 * for untyped callers.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class DoubleBoundProperty : BoundPropertyBase, IBindingSource<double>
    {
        private readonly PropertyMapperCore<double> _core;
        private readonly double _defaultValue;

        public DoubleBoundProperty(PropertyMapperCore<double> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));

            // An unspecified bound falls back to the full double range, so the check on that side
            // cannot fail.
            MinValue = _property.MinSpecified ? _property.Min : double.MinValue;
            MaxValue = _property.MaxSpecified ? _property.Max : double.MaxValue;

            // The default is zero clamped into the range: Min 5 and Max 10 give Max(5, Min(0, 10))
            // = 5; Min -10 and Max -3 give -3; no bounds give 0.
            _defaultValue = Math.Max(MinValue, Math.Min(0, MaxValue));
        }

        public double MinValue { get; }

        public double MaxValue { get; }

        public double Value
        {
            // The core is given the clamped default as its fallback, so the getter does not start
            // outside the declared range.
            get => _core.GetValue(_defaultValue);
            set
            {
                // The checks short-circuit, so the store is written only when both validations
                // pass, and the message left in _errorMessageOverride comes from the last check
                // that ran.
                HasError = !ValidateInput(value, out _errorMessageOverride) || !RaiseExternalValidationInvoked(value, out _errorMessageOverride) || !_core.TrySetValue(value);
                RaiseValueUpdated(value);

                // ValueUpdated fires for every attempt, and ValueAccepted only for a value that
                // was stored.
                if (!HasError)
                    RaiseValueAccepted(value);
            }
        }

        private bool ValidateInput(double value, out string errorMessage)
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

            return true;
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(double);

        public override string PropertyTypeDescription => "Double";

        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // Only a boxed double passes the type test; a boxed int such as 5 fails it and is
            // ignored.
            if (value is double)
            {
                var actual = (double)value;
                Value = actual;
            }
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }

        public string ValuePropertyName => nameof(Value);
    }
}
