/*
 * Exposes a boolean held by a PropertyMapperCore as a bindable property. Each assignment to Value
 * runs external validation, then writes through the core and records HasError; ValueUpdated is
 * raised on every set, and ValueAccepted only when there is no error.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal sealed class BooleanBoundProperty : BoundPropertyBase<bool>
    {
        private readonly PropertyMapperCore<bool> _core;
        private bool _value;

        public BooleanBoundProperty(PropertyMapperCore<bool> core, BindingsCategory category) :
            base(core?.Property, core?.Document, category)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
            // The initial value goes through the Value setter, so construction already runs
            // validation and TrySetValue on whatever the core returns, with false as the fallback
            // argument.
            Value = _core.GetValue(false);
        }

        public override bool Value
        {
            get => _value;
            set
            {
                _value = value;
                // Short-circuit: if a validator rejects the value, TrySetValue is not called, yet
                // _value already holds the new value.
                HasError = !RaiseExternalValidationInvoked(value, out _errorMessageOverride) ||
                           !_core.TrySetValue(value);

                RaiseValueUpdated(value);

                if (!HasError)
                {
                    RaiseValueAccepted(value);
                }
            }
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(bool);

        public override string PropertyTypeDescription => "Boolean";

        public override object GetValue() => Value;

        public override void SetValue(object value)
        {
            // Input that is not a bool, including null, is ignored rather than converted.
            if (value is bool flag)
            {
                Value = flag;
            }
        }

        public override string GetValueSerialized() => _core.GetValueSerialized();
    }
}
