/*
 * Property grid editor that shows a boolean as a CheckBox: Create builds the box, Attach binds its
 * IsChecked to the matching bound property, and Detach clears that binding. Writable properties
 * get a two-way binding on the bound property itself; read-only ones get a disabled box bound
 * one-way to the grid item's Value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    /// <summary>
    /// Editor for "boolean" property. 
    /// Normal non-readonly property becomes binded in two-way manner. Just like for a normal boolean property.
    /// Readonly property becomes binded just one-way - to make it change through external factors from models.
    /// </summary>
    internal class AdvancedBooleanEditor : ITypeEditor
    {
        #region Public Methods and Operators

        public void Attach(DependencyObject editor, PropertyItem info)
        {
            var checkBox = editor as CheckBox;
            if (checkBox == null)
            {
                // Any editor that is not a CheckBox lands here, including a non-null control of
                // another type.
                throw new ArgumentNullException("checkBox");
            }

            // The cast requires the grid's selected object to be a GenericPropertyProviderObject;
            // the bound property is then found by matching names with the grid item.
            var origin = (GenericPropertyProviderObject)info.SelectedObject;
            var property = origin.BoundProperties.FirstOrDefault(p => p.Name == info.Name);

            // A missing property also takes this branch, because null?.IsReadOnly is null and null
            // != true holds, so the binding gets a null Source.
            if (property?.IsReadOnly != true)
            {
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    Source = property,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty, binding);
            }
            else
            {
                checkBox.IsEnabled = false;
                // The read-only path binds to the PropertyItem, not the bound property, so the box
                // only reflects values the grid pushes from the model.
                var binding = new Binding("Value")
                {
                    Mode = BindingMode.OneWay,
                    Source = info,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };
                BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty, binding);
            }
        }

        public DependencyObject Create(PropertyItem property)
        {
            var checkBox = new CheckBox
            {
                Margin = new Thickness(3, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };
            return checkBox;
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                // Only the IsChecked binding is cleared; IsEnabled stays as Attach left it.
                BindingOperations.ClearBinding(editor, ToggleButton.IsCheckedProperty);
            }
        }

        #endregion
    }
}
