using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;

namespace NormeRex.Desktop.Controls.Editors
{
    /// <summary>
    /// Defines a semantics of the custom editor providing a custom editing environment for strings.
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Controls.Editors.ITypeEditor" />
    public class AdvancedStringEditor : ITypeEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedStringEditor"/> class.
        /// </summary>
        public AdvancedStringEditor()
        {

        }

        /// <summary>
        /// Attaches the specified editor.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="property">The property.</param>
        /// <exception cref="System.ArgumentNullException">textBox</exception>
        public void Attach(DependencyObject editor, IPropertyItem property)
        {
            var textBox = editor as TextBox;
            if (textBox == null)
                throw new ArgumentNullException(nameof(textBox));

            var sourceObject = property.GetCustomProperty();
            ConfigureBindings(sourceObject, textBox);

            // Only the multiline subtype gets the extra layout; other strings keep a single-line
            // box.
            if (!(sourceObject is MultilineStringBoundProperty))
                return;

            ConfigureMultiLine(textBox);
        }

        private static void ConfigureBindings(BoundPropertyBase sourceObject, TextBox textBox)
        {
            var b = CreateValueBinding(sourceObject);
            BindingOperations.SetBinding(textBox, TextBox.TextProperty, b);

            var b2 = CreateIsReadOnlyBinding(sourceObject);
            BindingOperations.SetBinding(textBox, TextBoxBase.IsReadOnlyProperty, b2);
        }

        private static Binding CreateValueBinding(BoundPropertyBase source)
        {
            return new Binding(nameof(BoundPropertyBase<object>.Value))
            {
                Mode = BindingMode.TwoWay,
                Source = source,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true,
                Delay = 300
            };
        }

        private static Binding CreateIsReadOnlyBinding(BoundPropertyBase sourceObject)
        {
            return new Binding(nameof(sourceObject.IsReadOnly))
            {
                Mode = BindingMode.OneWay,
                Source = sourceObject
            };
        }

        private static void ConfigureMultiLine(TextBox textBox)
        {
            // Horizontal scrolling is disabled so long lines wrap within the fixed 100-unit
            // height.
            textBox.AcceptsReturn = true;
            textBox.Height = 100;
            textBox.TextWrapping = TextWrapping.Wrap;
            textBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        /// <summary>
        /// Creates the specified editor based on the underlying property.
        /// </summary>
        /// <param name="property">The property information.</param>
        /// <returns></returns>
        public DependencyObject Create(IPropertyItem property)
        {
            return new TextBox();
        }

        /// <summary>
        /// Detaches the specified editor
        /// and performs a clean-up.
        /// </summary>
        /// <param name="editor">The editor.</param>
        public void Detach(DependencyObject editor)
        {
            if (editor == null)
                return;

            BindingOperations.ClearBinding(editor, TextBox.TextProperty);
            BindingOperations.ClearBinding(editor, TextBoxBase.IsReadOnlyProperty);
        }
    }


}
