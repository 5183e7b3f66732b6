/*
 * Property grid editor that shows a string as a TextBox bound to the matching bound property's
 * Value. Attach chooses a two-way binding for writable properties and a one-way binding from the
 * grid item for read-only ones, then widens the box for multiline properties; Detach clears the
 * Text binding.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    /// <summary>
    /// Standard editor for a string-based properties.
    /// Normal non-readonly property becomes binded in two-way manner. Just like for a normal string property.
    /// Readonly property becomes binded just one-way - to make it change through external factors from models.
    /// </summary>
    public class AdvancedStringEditor : ITypeEditor
    {
        public void Attach(DependencyObject editor, PropertyItem info)
        {
            var textBox = editor as TextBox;
            if (textBox == null)
            {
                // Thrown for any editor that is not a TextBox, not just for null.
                throw new ArgumentNullException("textBox");
            }

            // SelectedObject must be a GenericPropertyProviderObject or the cast throws; the
            // property is matched to the grid item by name.
            var origin = (GenericPropertyProviderObject)info.SelectedObject;
            var property = origin.BoundProperties.FirstOrDefault(p => p.Name == info.Name);

            // A property that is not found still gets the editable two-way binding, with a null
            // Source.
            if (property?.IsReadOnly != true)
            {
                // PropertyChanged pushes each keystroke to the bound property instead of waiting
                // for focus loss, so validation runs while typing.
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Source = property,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, binding);
            }
            else
            {
                // Read-only text stays selectable and copyable, unlike a disabled box.
                textBox.IsReadOnly = true;
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = info,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(textBox, TextBox.TextProperty, binding);
            }

            // Runs after either binding path, so a read-only multiline property is also shown 100
            // units tall with wrapping and Enter accepted as a newline.
            if (property is MultilineStringBoundProperty)
            {
                textBox.AcceptsReturn = true;
                textBox.Height = 100;
                textBox.TextWrapping = TextWrapping.Wrap;
                textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        /// <summary>
        /// Bindings and layout are applied later in Attach, so the box starts bare.
        /// </summary>
        public DependencyObject Create(PropertyItem property)
        {
            var textBox = new TextBox();
            return textBox;
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                BindingOperations.ClearBinding(editor, TextBox.TextProperty);
            }
        }
    }
}
