/*
 * Supplies a numeric text box for integer properties in the property grid. Attach binds the
 * control's value two-way, its read-only state one-way, and its minimum and maximum one-way to the
 * bound property found for the grid item; Detach clears all four bindings. When the grid item
 * reports an int property, a converter sits between the control's value and the property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.Controls.Converters;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.Controls.Editors
{
    /// <summary>
    /// Defines a semantics of the custom editor providing a constrained value specification for integers.
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Controls.Editors.ITypeEditor" />
    public class LimitedIntegerEditor : ITypeEditor
    {
        public LimitedIntegerEditor()
        {

        }

        /// <summary>
        /// This needs the IntegerTextBox built by Create; any other editor, including null, throws
        /// ArgumentNullException.
        /// </summary>
        public void Attach(DependencyObject editor, IPropertyItem property)
        {
            var integerTextBox = editor as IntegerTextBox;
            if (!(editor is IntegerTextBox))
                throw new ArgumentNullException(nameof(integerTextBox));

            var sourceObject = property.GetCustomProperty();

            // The path "Value" resolves on the runtime type, such as IntegerBoundProperty, and
            // edits reach its setter 300 ms after typing stops. Range and validator failures there
            // surface through the data-error and exception validation flags.
            var b = new Binding(nameof(BoundPropertyBase<object>.Value))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Source = sourceObject,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true,
                Delay = 300
            };

            // The converter is applied only when the grid item reports int; for any other reported
            // type, values pass through unconverted.
            if (property.PropertyType == typeof(int))
            {
                b.Converter = new Int64ToInt32Converter();
            }

            BindingOperations.SetBinding(integerTextBox, IntegerTextBox.ValueProperty, b);

            var b2 = new Binding(nameof(sourceObject.IsReadOnly))
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject
            };

            BindingOperations.SetBinding(integerTextBox, TextBoxBase.IsReadOnlyProperty, b2);


            // These bindings use string paths, so the source must expose MinValue and MaxValue
            // properties, as IntegerBoundProperty does; otherwise WPF reports a binding error and
            // the control keeps its own limits.
            var b3 = new Binding("MinValue")
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject
            };
            BindingOperations.SetBinding(integerTextBox, IntegerTextBox.MinValueProperty, b3);


            var b4 = new Binding("MaxValue")
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject
            };
            BindingOperations.SetBinding(integerTextBox, IntegerTextBox.MaxValueProperty, b4);
        }

        /// <summary>
        /// Creates the specified editor based on the underlying property.
        /// </summary>
        /// <param name="property">The property information.</param>
        /// <returns></returns>
        public DependencyObject Create(IPropertyItem property)
        {
            // UseNullOption lets the box hold no value, and scrolling on circle is enabled here
            // but not in the double editor.
            var control = new IntegerTextBox
            {
                IsScrollingOnCircle = true,
                ApplyNegativeForeground = false,
                ApplyZeroColor = false,
                UseNullOption = true
            };
            return control;
        }

        /// <summary>
        /// Detaches the specified editor
        /// and performs a clean-up.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public void Detach(DependencyObject editor)
        {
            // A null editor is ignored, so Detach can be called for a control that failed to be
            // created.
            if (editor == null)
                return;

            // The clears match the four bindings set in Attach one for one, so the control keeps
            // no reference to the bound property.
            BindingOperations.ClearBinding(editor, IntegerTextBox.ValueProperty);
            BindingOperations.ClearBinding(editor, TextBoxBase.IsReadOnlyProperty);
            BindingOperations.ClearBinding(editor, IntegerTextBox.MinValueProperty);
            BindingOperations.ClearBinding(editor, IntegerTextBox.MaxValueProperty);
        }

    }

}
