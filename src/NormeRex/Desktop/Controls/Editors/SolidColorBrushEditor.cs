/*
 * Edits a SolidColorBrush value with Syncfusion's ColorPicker in RGB mode. Create seeds the picker
 * from the item's current brush. Attach binds the picker's Brush two-way to the item's Value and
 * its enabled state to the negated IsReadOnly of the custom property. Detach clears those two
 * bindings; unlike the selection editors, this editor keeps no per-control state.
 */
using System;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Desktop.Tools.Converters;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.Controls.Editors
{
    // Syncfusion's picker, not the palette-based NormeRex.Desktop.Controls.ColorPicker of the enclosing namespace
    using ColorPicker = Syncfusion.Windows.Shared.ColorPicker;

    public class SolidColorBrushEditor : ITypeEditor
    {
        public void Attach(DependencyObject editor, IPropertyItem info)
        {
            if (!(editor is ColorPicker colorPicker))
            {
                throw new ArgumentNullException(nameof(colorPicker));
            }
            var customProperty = info.GetCustomProperty();

            // With UpdateSourceTrigger.PropertyChanged, each brush change in the picker is written
            // straight back to the item's Value.
            var colorBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(IPropertyItem.Value)),
                Mode = BindingMode.TwoWay,
                Source = info,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true
            };

            BindingOperations.SetBinding(
                colorPicker,
                ColorPicker.BrushProperty,
                colorBinding);

            var selectableBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(SelectionBoundProperty.IsReadOnly)),
                Mode = BindingMode.OneWay,
                Source = customProperty,
                Converter = new BooleanOppositeConverter()
            };

            BindingOperations.SetBinding(colorPicker, UIElement.IsEnabledProperty, selectableBinding);
        }

        public DependencyObject Create(IPropertyItem property)
        {
            var colorPicker = new ColorPicker
            {
                IsGradientPropertyEnabled = false,
                VisualizationStyle = Syncfusion.Windows.Tools.ColorSelectionMode.RGB,
                EnableToolTip = false
            };

            // A value that is not a SolidColorBrush, including null, leaves the picker with its
            // default brush and color until Attach binds it.
            if (!(property.Value is System.Windows.Media.SolidColorBrush initialBrush))
                return colorPicker;

            colorPicker.Brush = initialBrush;
            // Color is set along with Brush so both properties of the picker start out on the same
            // color.
            colorPicker.Color = initialBrush.Color;

            return colorPicker;
        }

        public void Detach(DependencyObject editor)
        {
            if (editor == null)
                return;

            BindingOperations.ClearBinding(editor, ColorPicker.BrushProperty);
            BindingOperations.ClearBinding(editor, UIElement.IsEnabledProperty);
        }
    }
}
