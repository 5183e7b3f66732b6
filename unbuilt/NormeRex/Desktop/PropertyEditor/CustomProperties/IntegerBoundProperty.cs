/*
 * Binds an int document property to the editor, with optional minimum and maximum bounds taken
 * from the property definition. Writes to Value go to a DelayedBoundPropertySetter, whose callback
 * runs ValidateInput, then the external validation callback, then the core's TrySetValue. It stops
 * at the first failure, sets HasError, and raises ValueUpdated always and ValueAccepted only on
 * success. The class also declares IDataErrorInfo for error reporting.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using System;
using System.ComponentModel;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    internal class IntegerBoundProperty : BoundPropertyBase, IDataErrorInfo
    {
        private readonly PropertyMapperCore<int> _core;
        private readonly int _minValue;
        private readonly int _maxValue;

        private readonly DelayedBoundPropertySetter<int> _delayedProperty;

        public IntegerBoundProperty(PropertyMapperCore<int> core, BindingsCategory category)
        : base(core?.Property, core?.Document, category)
        {
            if (core == null) throw new ArgumentNullException("core");
            _core = core;

            // The bounds are cast to int; unspecified ones fall back to int.MinValue and
            // int.MaxValue.
            _minValue = _property.MinSpecified ? (int)_property.Min : int.MinValue;
            _maxValue = _property.MaxSpecified ? (int)_property.Max : int.MaxValue;

            // Clamps zero into [min, max] as the fallback when the core has no value. With min 1
            // and max 100 this gives 1, with min -10 and max 50 it gives 0, and with min -8 and
            // max -2 it gives -2.
            var defaultValue = Math.Max(_minValue, Math.Min(0, _maxValue));

            Action<int> valueUpdated = (v =>
            {
                // ValidateInput itself calls the external callback after the range check, so for
                // an in-range value the callback runs there and again in the next step. An
                // out-of-range value reaches neither the callback nor TrySetValue.
                HasError =
                    // Validate value
                    !ValidateInput(v, out _errorMessageOverride)

                    // Validate value with external callback
                    || !RaiseExternalValidationInvoked(v, out _errorMessageOverride)

                    || !_core.TrySetValue(v);
                RaiseValueUpdated(v);
                if (!HasError)
                {
                    RaiseValueAccepted(v);
                }
            });
            // The starting value is read once from the core; later reads and writes of Value go
            // through the setter object and its callback.
            _delayedProperty = new DelayedBoundPropertySetter<int>(core.GetValue(defaultValue), valueUpdated);
        }

        public int MinValue
        {
            get { return _minValue; }
        }

        public int MaxValue
        {
            get { return _maxValue; }
        }

        public int Value
        {
            get { return _delayedProperty.Value; }
            set { _delayedProperty.Value = value; }
        }

        /// <summary>
        /// Runs an inclusive range check and then the external callback; on rejection, the
        /// callback's message is returned through errorMessage.
        /// </summary>
        private bool ValidateInput(int value, out string errorMessage)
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
            // Validate value with external callback
            if (!RaiseExternalValidationInvoked(value, out errorMessage))
                return false;
            return true;
        }

        public override Type PropertyType
        {
            get
            {
                return HasCustomClassEditor
                    ? typeof(CustomClassEditorMarker)
                    : typeof(int);
            }
        }

        public override string PropertyTypeDescription
        {
            get { return @"Int32"; }
        }


        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // Only a boxed int is accepted; a long, a double or any other type is ignored.
            if (value is int)
                Value = (int)value;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
