/*
 * Edits a multi-selection property in the property grid through a MultiSelectDropDownControl.
 * Create builds the control, and Attach binds its items and summary text one-way to the custom
 * property. Attach also pairs the control with a SelectionPropertyEditorPackage, which keeps the
 * item list filled from an external context. Detach clears the bindings and disposes that package.
 * The editor keeps one package per attached control in a shared list, so each Attach should be
 * matched by a Detach with the same control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.PropertyEditor.Helpers;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    // ReSharper disable once InconsistentNaming
    internal class MultiSelectableTypeEditor : ITypeEditor
    {        
        /// <summary>
        /// One entry per currently attached control; Detach finds an entry by the control instance.
        /// </summary>
        private readonly List<SelectionPropertyEditorPackage> _packages = new List<SelectionPropertyEditorPackage>();
        
        public void Attach(DependencyObject editor, PropertyItem info)
        {
            var ms = editor as MultiSelectDropDownControl;
            if (ms == null)
            {
                throw new ArgumentNullException("multiSelectionComboBox");
            }

            
            var selectionProperty = info.GetCustomProperty();
            // A missing custom property counts as editable, since only an explicit true IsReadOnly
            // disables selection.
            ms.CanSelect = selectionProperty?.IsReadOnly != true;

            var itemsSourceBinding = new Binding("Items")
            {
                Mode = BindingMode.OneWay,
                Source = selectionProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(ms, ItemsControl.ItemsSourceProperty, itemsSourceBinding);

            var summaryBinding = new Binding("Summary")
            {
                Mode = BindingMode.OneWay,
                Source = selectionProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(ms, MultiSelectDropDownControl.SummaryProperty, summaryBinding);

            var currentEditor = editor;
            // The property must be a SelectionBoundProperty, otherwise the cast yields null and
            // the package constructor throws after the bindings are already set. No settings
            // override is passed, so the package reads the property's own settings.
            var package = new SelectionPropertyEditorPackage(currentEditor, selectionProperty as SelectionBoundProperty);
            _packages.Add(package);
        }

        public DependencyObject Create(PropertyItem property)
        {            
            var editor = new MultiSelectDropDownControl { HorizontalAlignment = HorizontalAlignment.Stretch, Height = 22 };
            return editor;            
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                BindingOperations.ClearBinding(editor, ItemsControl.ItemsSourceProperty);
                BindingOperations.ClearBinding(editor, MultiSelectDropDownControl.SummaryProperty);

                // Found by reference; an unknown editor yields null, Remove then does nothing and
                // Dispose is skipped.
                var package = _packages.FirstOrDefault(p => p.EditorControl == editor);
                _packages.Remove(package);
                package?.Dispose();
            }
        }
    }
}
