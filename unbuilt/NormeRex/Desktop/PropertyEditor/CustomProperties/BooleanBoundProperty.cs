/*
 * Exposes a bool document property to the property editor. The value is read from the mapper core
 * on construction. Each write runs the external validation callback and then the core's
 * TrySetValue, records any failure in HasError, and raises the update and accept events.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using System;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    class BooleanBoundProperty : BoundPropertyBase
    {
        private readonly PropertyMapperCore<bool> _core;

        private bool _value;

        public BooleanBoundProperty(PropertyMapperCore<bool> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            if (core == null) throw new ArgumentNullException("core");

            _core = core;
            // Assigning through the Value setter means validation and the update events already
            // run during construction; false is the fallback when the core has no value.
            Value = _core.GetValue(false);
        }

        public bool Value
        {
            get { return _value; }
            set
            {
                // The field is stored before validation, so the getter returns the new value even
                // when it is rejected and HasError is true.
                _value = value;
                // The || short-circuits: if the external callback rejects the value, TrySetValue
                // is not called and the document keeps its old value.
                HasError =
                    // Validate value with external callback
                    !RaiseExternalValidationInvoked(value, out _errorMessageOverride)

                    || !_core.TrySetValue(value);
                // Raised on every write; ValueAccepted below fires only when both checks pass.
                RaiseValueUpdated(value);
                if (!HasError)
                {
                    RaiseValueAccepted(value);
                }
            }
        }

        public override Type PropertyType
        {
            get
            {
                // When a custom class editor is registered, the marker type is reported instead of
                // bool.
                return HasCustomClassEditor
                    ? typeof(CustomClassEditorMarker)
                    : typeof(bool);
            }
        }

        public override string PropertyTypeDescription
        {
            get { return @"Boolean"; }
        }


        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // Values that are not a boxed bool are ignored without error.
            if (value is bool)
                Value = (bool)value;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
