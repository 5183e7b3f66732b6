using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.Core;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    /// <summary>
    /// Represents an integer editor.
    /// </summary>
    public class LimitedIntegerEditor : ITypeEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LimitedIntegerEditor"/> class.
        /// </summary>
        public LimitedIntegerEditor()
        {
        }

        /// <summary>
        /// When implemented in a derived class, attaches a new editor to an <see cref="T:System.Windows.FrameworkElement" /> that is not in the using <see cref="T:System.Windows.Controls.Grid" /> instance.
        /// </summary>
        /// <param name="editor">The editor that has been registered for some property.</param><param name="info">The <see cref="T:Syncfusion.Windows.PropertyGrid.PropertyItem" /> that is the information of the selected object.</param>
        public void Attach(DependencyObject editor, PropertyItem info)
        {
            // The grid hands back whatever Create produced, so anything other than an
            // IntegerTextBox means the editor was registered against the wrong control.
            var integerTextBox = editor as IntegerTextBox;
            if (integerTextBox == null)
            {
                throw new ArgumentNullException("integerTextBox");
            }

            // The property is looked up by name among the bound properties; if none matches,
            // property is null and the editor stays editable with a null binding source.
            var property = ((GenericPropertyProviderObject)info.SelectedObject).BoundProperties.FirstOrDefault(p => p.Name == info.Name);
            // Only an explicit read-only flag locks the box; a missing property or a false flag
            // both take the two-way path.
            if (property?.IsReadOnly != true)
            {
                // PropertyChanged pushes every keystroke to the source at once, so validation
                // errors show while typing rather than on focus loss.
                var valueBinding = new Binding("Value")
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = property,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };

                // IntegerTextBox holds its value as a 64-bit number, so int properties need a
                // converter between the two widths.
                if (info.PropertyType == typeof(int))
                {
                    valueBinding.Converter = new Int64ToInt32ConverterForIntegerTextBox();
                }

                BindingOperations.SetBinding(integerTextBox, IntegerTextBox.ValueProperty, valueBinding);
            }
            else
            {
                // The box is locked and bound one way, so edits can neither be typed nor written
                // back.
                integerTextBox.IsReadOnly = true;

                var valueBinding = new Binding("Value")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Source = property,
                    ValidatesOnExceptions = true,
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true
                };

                if (info.PropertyType == typeof(int))
                {
                    valueBinding.Converter = new Int64ToInt32ConverterForIntegerTextBox();
                }

                BindingOperations.SetBinding(integerTextBox, IntegerTextBox.ValueProperty, valueBinding);
            }

            // Min and max are bound in both modes so the box keeps showing the property's own
            // range, and they follow the source if it changes.
            var minValueBinding = new Binding("MinValue")
            {
                Mode = BindingMode.OneWay,
                Source = property
            };
            BindingOperations.SetBinding(integerTextBox, IntegerTextBox.MinValueProperty, minValueBinding);

            var maxValueBinding = new Binding("MaxValue")
            {
                Mode = BindingMode.OneWay,
                Source = property
            };
            BindingOperations.SetBinding(integerTextBox, IntegerTextBox.MaxValueProperty, maxValueBinding);
        }

        /// <summary>
        /// When implemented in a derived class, returns class instance that provides the editor to edit a value of the property.
        /// </summary>
        /// <returns>
        /// An <see cref="T:Syncfusion.Windows.Shared.IntegerTextBox"/> that provides the integer editor.
        /// </returns>
        /// <param name="property"/>
        public DependencyObject Create(PropertyItem property)
        {
            // UseNullOption lets the box show an empty value instead of forcing zero; scrolling on
            // circle wraps past the range ends.
            var integerTextBox = new IntegerTextBox
            {
                IsScrollingOnCircle = true,
                ApplyNegativeForeground = false,
                ApplyZeroColor = false,
                UseNullOption = true
            };
            return integerTextBox;
        }

        /// <summary>
        /// When implemented in a derived class, detaches the editor that was provided in <see cref="M:Syncfusion.Windows.PropertyGrid.ITypeEditor.Attach(System.Windows.DependencyObject,Syncfusion.Windows.PropertyGrid.PropertyItem)"/> method.
        /// </summary>
        /// <param name="editor"/>
        public void Detach(DependencyObject editor)
        {
            // Every binding set in Attach is cleared here, so a reused control carries no stale
            // source.
            if (editor != null)
            {
                BindingOperations.ClearBinding(editor, IntegerTextBox.ValueProperty);
                BindingOperations.ClearBinding(editor, IntegerTextBox.MinValueProperty);
                BindingOperations.ClearBinding(editor, IntegerTextBox.MaxValueProperty);
            }
        }
    }
}
