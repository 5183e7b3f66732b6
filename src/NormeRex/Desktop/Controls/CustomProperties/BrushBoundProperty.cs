/*
 * Presents a Color stored through a PropertyMapperCore<Color> as a WPF Brush. One SolidColorBrush
 * instance lives for the whole object, and only its Color is changed, so anything holding the
 * brush sees updates in place. Setting Value validates, writes the color through the core, and
 * raises ValueUpdated and, on success, ValueAccepted, passing the Color rather than the brush.
 */
using System;
using System.Windows.Media;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal sealed class BrushBoundProperty : BoundPropertyBase<Brush>
    {
        public BrushBoundProperty(PropertyMapperCore<Color> core, BindingsCategory category) :
            base(core?.Property, (core)?.Document, category)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _brush = new SolidColorBrush();
            // If the stored color equals the fresh brush's initial Color, the setter's equality
            // check returns early, and no validation or write happens during construction.
            Value = new SolidColorBrush(_core.GetValue(Colors.Black));
        }

        private readonly PropertyMapperCore<Color> _core;
        private readonly SolidColorBrush _brush;

        public override Brush Value
        {
            get => _brush;
            set
            {
                Color current = _brush.Color;
                // Null and non-solid brushes skip this block: the color stays unchanged, but
                // validation, the write and both events still run with the current color.
                if (value is SolidColorBrush solidColorBrush)
                {
                    Color color = solidColorBrush.Color;

                    // Setting the same color again does nothing: no validation, no write, no
                    // events.
                    if (current == color)
                    {
                        return;
                    }

                    _brush.Color = color;
                }

                // The validator receives the brush that was passed in, while the core receives the
                // color the held brush actually has.
                HasError = !RaiseExternalValidationInvoked(value, out _errorMessageOverride) ||
                           !_core.TrySetValue(_brush.Color);

                RaiseValueUpdated(_brush.Color);

                if (!HasError)
                {
                    RaiseValueAccepted(_brush.Color);
                }
            }
        }

        public override Type PropertyType => HasCustomClassEditor ? typeof(CustomClassEditorMarker) : typeof(Brush);

        public override string PropertyTypeDescription => "Color";

        public override object GetValue() => Value;

        public override void SetValue(object value)
        {
            Value = value as Brush;
        }

        public override string GetValueSerialized() => _core.GetValueSerialized();
    }
}
