/*
 * Exposes a Color document property to the editor as a WPF brush. The class keeps one
 * SolidColorBrush and copies incoming colours into it, so Value always returns the same brush
 * instance. Each real change is validated by the external callback, written to the core with
 * TrySetValue, and announced with update and accept events.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.Core;
using System;
using System.Windows.Media;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    class BrushBoundProperty : BoundPropertyBase
    {
        private readonly PropertyMapperCore<Color> _core;
        private readonly SolidColorBrush _brush;

        public BrushBoundProperty(PropertyMapperCore<Color> core, BindingsCategory category)
            : base(core?.Property, core?.Document, category)
        {
            if (core == null) throw new ArgumentNullException("core");

            _core = core;

            // The shared brush must exist before Value is assigned, because the setter reads and
            // changes its Color. If the stored colour (black when missing) equals the new brush's
            // initial colour, the setter returns early and no events fire during construction.
            _brush = new SolidColorBrush();
            Value = new SolidColorBrush(_core.GetValue(Colors.Black));
        }

        public Brush Value
        {
            get { return _brush; }
            set
            {
                var previous = _brush.Color;
                // Brushes other than SolidColorBrush, including null from SetValue, skip the copy
                // and the equality check, so the current colour is validated and written again.
                if (value is SolidColorBrush)
                {
                    var val = ((SolidColorBrush)value).Color;
                    // An unchanged colour returns without validating or raising any event.
                    if (previous == val)
                        return;
                    _brush.Color = val;
                }
                // The external callback receives the brush that was passed in, while the core and
                // the events receive its Color.
                HasError =
                    // Validate value with external callback
                    !RaiseExternalValidationInvoked(value, out _errorMessageOverride)

                    || !_core.TrySetValue(_brush.Color);
                RaiseValueUpdated(_brush.Color);
                if (!HasError)
                {
                    RaiseValueAccepted(_brush.Color);
                }
            }
        }

        public override Type PropertyType
        {
            get
            {
                // A registered custom class editor replaces Brush with the marker type.
                return HasCustomClassEditor
                    ? typeof(CustomClassEditorMarker)
                    : typeof(Brush);
            }
        }

        public override string PropertyTypeDescription
        {
            get { return @"Color"; }
        }


        public override object GetValue()
        {
            return Value;
        }

        public override void SetValue(object value)
        {
            // The as cast yields null for objects that are not brushes; the setter then
            // revalidates the current colour.
            Value = value as Brush;
        }

        public override string GetValueSerialized()
        {
            return _core.GetValueSerialized();
        }
    }
}
