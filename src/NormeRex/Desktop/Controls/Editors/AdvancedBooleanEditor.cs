/*
 * Supplies the check-box editor for boolean bound properties. Create builds the CheckBox. Attach
 * binds its checked state two-way to the property's Value and its enabled state, through an
 * opposite converter, to IsReadOnly. Detach removes those two bindings. Attach throws on any
 * editor that is not a CheckBox, so it expects the control that Create returned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Desktop.Tools.Converters;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.Controls.Editors
{
    internal class AdvancedBooleanEditor : ITypeEditor
    {
        public AdvancedBooleanEditor()
        {

        }

        public void Attach(DependencyObject editor, IPropertyItem property)
        {
            // Any non-CheckBox editor is rejected with an exception.
            var checkBox = editor as CheckBox;
            if (!(editor is CheckBox))
                throw new ArgumentNullException(nameof(checkBox));

            // The same property object is the Source of both bindings, so the value and the
            // read-only state come from one instance.
            var sourceObject = property.GetCustomProperty();
            // Two-way so toggling writes back through the property's validation.
            var b = new Binding(nameof(BoundPropertyBase<object>.Value))
            {
                Mode = BindingMode.TwoWay,
                Source = sourceObject,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(checkBox, ToggleButton.IsCheckedProperty, b);

            // The converter turns IsReadOnly into IsEnabled, so a read-only property disables the
            // box instead of being bound directly.
            var c = new Binding(nameof(sourceObject.IsReadOnly))
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject,
                Converter = new BooleanOppositeConverter()
            };
            BindingOperations.SetBinding(checkBox, UIElement.IsEnabledProperty, c);
        }

        public DependencyObject Create(IPropertyItem property)
        {
            // Only the layout is set here; the bindings are added later by Attach.
            var editor = new CheckBox()
            {
                Margin = new Thickness(3, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            return editor;
        }

        /// <summary>
        /// Clears exactly the two bindings set in Attach; add any new binding to both places.
        /// </summary>
        public void Detach(DependencyObject editor)
        {
            // A null editor is ignored instead of being passed to ClearBinding.
            if (editor == null)
                return;

            BindingOperations.ClearBinding(editor, ToggleButton.IsCheckedProperty);
            BindingOperations.ClearBinding(editor, UIElement.IsEnabledProperty);
        }

    }

}
