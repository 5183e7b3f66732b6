/*
 * Binds a double document property to the editor, with optional minimum and maximum bounds. Writes
 * to Value are handed to a DelayedBoundPropertySetter, which was built with a callback that checks
 * the range, runs the external validation callback and then writes through the core's TrySetValue.
 * The first failing check stops the chain, and its message lands in _errorMessageOverride. The
 * class also declares IDataErrorInfo for reporting errors to bindings.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using System;
using System.ComponentModel;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    internal class DoubleBoundProperty : BoundPropertyBase, IDataErrorInfo
    {
        private readonly PropertyMapperCore<double> _core;
        private readonly double _minValue;
        private readonly double _maxValue;

        private readonly DelayedBoundPropertySetter<double> _delayedProperty;

        public DoubleBoundProperty(PropertyMapperCore<double> core, BindingsCategory category)
       : base(core?.Property, core?.Document, category)
        {
            if (core == null) throw new ArgumentNullException("core");
            _core = core;

            // Unspecified bounds fall back to the full double range, so the range check then
            // accepts every finite value.
            _minValue = _property.MinSpecified ? _property.Min : double.MinValue;
            _maxValue = _property.MaxSpecified ? _property.Max : double.MaxValue;

            // Clamps zero into [min, max] for use when the core has no value. With min 5 and max
            // 10, Math.Min(0, 10) is 0 and Math.Max(5, 0) gives 5. With min -3 and max -1 the
            // result is -1, and with no bounds it stays 0.
            var defaultValue = Math.Max(_minValue, Math.Min(0, _maxValue));

            Action<double> valueUpdated = (v =>
            {
                // Short-circuit order matters: a value out of range is never passed to the
                // external callback or written to the document. Each check overwrites
                // _errorMessageOverride only when it actually runs.
                HasError =
                    // Validate value
                    !ValidateInput(v, out _errorMessageOverride)

                    // Validate value with external callback
                    || !RaiseExternalValidationInvoked(v, out _errorMessageOverride)

                    || !_core.TrySetValue(v);
                // Raised whether or not the value was accepted; ValueAccepted fires only on
                // success.
                RaiseValueUpdated(v);
                if (!HasError)
                {
                    RaiseValueAccepted(v);
                }
            });
            // The initial value is read once from the core and handed to the setter object
            // together with the callback; Value reads and writes both go through that object.
            _delayedProperty = new DelayedBoundPropertySetter<double>(core.GetValue(defaultValue), valueUpdated);
        }

        public double MinValue
        {
            get { return _minValue; }
        }

        public double MaxValue
        {
            get { return _maxValue; }
        }

        public double Value
        {
            get { return _delayedProperty.Value; }
            set { _delayedProperty.Value = value; }
        }

        /// <summary>
        /// Bounds are inclusive, so a value equal to the minimum or maximum passes. The message
        /// includes the bound, for example "Value is below the minimum (5)".
        /// </summary>
        private bool ValidateInput(double value, out string errorMessage)
        {
            errorMessage = null;
            if (value < _minValue)
            {
                errorMessage = @"Value is below the minimum (" + _minValue + @")";
                return false;
            }
            if (value > _maxValue)
            {
                errorMessage = @"Value is above the maximum (" + _maxValue + @")";
                return false;
            }
            return true;
        }

        public override Type PropertyType
        {
            get
            {
                return HasCustomClassEditor
                    ? typeof(CustomClassEditorMarker)
                    : typeof(double);
            }
        }

        public override string PropertyTypeDescription
        {
            get { return @"Double"; }
        }


        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // Only a boxed double is accepted; a boxed int or any other type is ignored.
            if (value is double)
                Value = (double)value;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
