/*
 * Supplies a numeric text box for double properties in the property grid. Create makes the
 * control, Attach binds its Value two-way and its read-only state one-way to the bound property
 * found for the grid item, and Detach clears both bindings. Range limits are not bound here, so
 * any range check happens in the bound property's setter.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.Controls.Editors
{
    /// <summary>
    /// An editor allowing for value specification constrained with its minimum and maximum range (value).
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Controls.Editors.ITypeEditor" />
    public class LimitedDoubleEditor : ITypeEditor
    {
        public LimitedDoubleEditor()
        {

        }

        /// <summary>
        /// This needs the DoubleTextBox built by Create; any other editor, including null, throws
        /// ArgumentNullException.
        /// </summary>
        public void Attach(DependencyObject editor, IPropertyItem property)
        {
            var doubleTextBox = editor as DoubleTextBox;
            if (!(editor is DoubleTextBox))
                throw new ArgumentNullException(nameof(doubleTextBox));

            var sourceObject = property.GetCustomProperty();

            // Binding by the name "Value" resolves against the runtime object, so the value of
            // DoubleBoundProperty is used even though the source is typed as the base class. Edits
            // are pushed 300 ms after the text stops changing. Setter exceptions and any data
            // errors the source reports show up as validation errors.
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

            BindingOperations.SetBinding(doubleTextBox, DoubleTextBox.ValueProperty, b);

            // The read-only binding is one-way because the control never changes this flag.
            var b2 = new Binding(nameof(sourceObject.IsReadOnly))
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject                
            };

            BindingOperations.SetBinding(doubleTextBox, TextBoxBase.IsReadOnlyProperty, b2);
        }

        /// <summary>
        /// Creates the specified editor based on the underlying property.
        /// </summary>
        /// <param name="property">The property information.</param>
        /// <returns></returns>
        public DependencyObject Create(IPropertyItem property)
        {
            // This editor differs from the integer editor by leaving IsScrollingOnCircle off and
            // by not enabling UseNullOption.
            var control = new DoubleTextBox
            {
                IsScrollingOnCircle = false,
                ApplyNegativeForeground = false,
                ApplyZeroColor = false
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
            // A null editor is ignored here, whereas Attach throws for one.
            if (editor == null)
                return;

            // Both properties bound in Attach are cleared, so the control no longer refers to the
            // bound property.
            BindingOperations.ClearBinding(editor, DoubleTextBox.ValueProperty);
            BindingOperations.ClearBinding(editor, TextBoxBase.IsReadOnlyProperty);
        }

    }

}
