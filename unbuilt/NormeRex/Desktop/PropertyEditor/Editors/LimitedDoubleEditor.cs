/*
 * Property grid editor that shows a number in a Syncfusion DoubleTextBox: Create configures the
 * box, Attach binds its Value to the matching bound property, and Detach clears that binding.
 * Writable properties bind two-way with updates on each change; read-only ones make the box
 * read-only and bind one-way.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    public class LimitedDoubleEditor : ITypeEditor
    {
        public void Attach(DependencyObject editor, PropertyItem info)
        {
            var doubleTextBox = editor as DoubleTextBox;
            if (doubleTextBox == null)
            {
                // Raised for any editor that is not a DoubleTextBox, not only for null.
                throw new ArgumentNullException("doubleTextBox");
            }

            // SelectedObject must be a GenericPropertyProviderObject; the bound property is
            // matched to the grid item by name.
            var origin = (GenericPropertyProviderObject)info.SelectedObject;
            var property = origin.BoundProperties.FirstOrDefault(p => p.Name == info.Name);


            // A property that is not found still takes the two-way path, with a null Source.
            if (property?.IsReadOnly != true)
            {
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = property,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, binding);
            }
            else
            {
                doubleTextBox.IsReadOnly = true;
                // Unlike the string and boolean editors, the read-only binding here still reads
                // from the bound property, not from the grid item.
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = property,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, binding);
            }
        }

        public DependencyObject Create(PropertyItem property)
        {
            // Turns off scrolling on circle and the separate colors DoubleTextBox can apply to
            // negative and zero values.
            var doubleTextBox = new DoubleTextBox
            {
                IsScrollingOnCircle = false,
                ApplyNegativeForeground = false,
                ApplyZeroColor = false
            };
            return doubleTextBox;
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                BindingOperations.ClearBinding(editor, DoubleTextBox.ValueProperty);
            }
        }
    }
}
