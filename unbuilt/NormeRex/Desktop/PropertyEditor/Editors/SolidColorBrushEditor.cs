/*
 * Edits a brush property in the property grid with a ColorPicker limited to solid RGB colors.
 * Attach binds the picker's Brush to the grid item's Value. The binding is two-way when the
 * property is editable; when the custom property is read-only it is one-way and the picker is
 * disabled. Detach clears that binding.
 */
using System;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.Helpers;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    public class SolidColorBrushEditor : ITypeEditor
    {
        public SolidColorBrushEditor()
        {
        }

        public void Attach(DependencyObject editor, PropertyItem info)
        {
            var colorPicker = editor as ColorPicker;
            if (colorPicker == null)
            {
                throw new ArgumentNullException("colorPicker");
            }
            
            var property = info.GetCustomProperty();
            
            if (property?.IsReadOnly != true)
            {
                // Unlike the other editors, the source here is the PropertyItem itself rather than
                // the custom property, and a missing custom property counts as editable.
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Source = info,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true
                };
                BindingOperations.SetBinding(colorPicker, ColorPicker.BrushProperty, binding);
            }
            else
            {
                // Disabling the picker stops edits, while the one-way binding still shows later
                // changes of the value.
                colorPicker.IsEnabled = false;
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.OneWay,
                    Source = info,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true
                };
                BindingOperations.SetBinding(colorPicker, ColorPicker.BrushProperty, binding);
            }
        }

        public DependencyObject Create(PropertyItem property)
        {
            var colorPicker = new ColorPicker
            {
                IsGradientPropertyEnabled = false,
                VisualizationStyle = ColorSelectionMode.RGB,
                EnableToolTip = false
            };
            return colorPicker;
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                // Only the Brush binding is cleared; a null editor is ignored.
                BindingOperations.ClearBinding(editor, ColorPicker.BrushProperty);
            }
        }
    }
}
