/*
 * Edits a selection-bound property through a MultiSelectDropDown. Create builds the control,
 * Attach binds it to the item's custom property and starts a SelectionPropertyEditorPackage that
 * keeps its items current, and Detach undoes both. Each attached control has one package in the
 * list, found again by the control it was made for, so Detach must be given the same control
 * instance that Attach received. Items and summary flow only from the property to the control,
 * while the check-all state and its visibility flow both ways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Desktop.Editors;
using NormeRex.Desktop.Tools.Converters;

namespace NormeRex.Desktop.Controls.Editors
{
    internal class MultiSelectableTypeEditor : ITypeEditor
    {
        /// <summary>
        /// One package per control currently attached. An entry is removed and disposed only in
        /// Detach, so a control that is attached but never detached stays in the list along with
        /// its event subscriptions.
        /// </summary>
        readonly List<SelectionPropertyEditorPackage> _packages = new List<SelectionPropertyEditorPackage>();

        public void Attach(DependencyObject editor, IPropertyItem info)
        {
            // Any other control type, and null, is rejected here before any binding is made.
            if (!(editor is MultiSelectDropDown multiSelectionComboBox))
            {
                throw new ArgumentNullException(nameof(multiSelectionComboBox));
            }

            var customProperty = info.GetCustomProperty();

            var itemsBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(SelectionBoundProperty.Items)),
                Mode = BindingMode.OneWay,
                Source = customProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };

            BindingOperations.SetBinding(multiSelectionComboBox, MultiSelectDropDown.ItemsSourceProperty, itemsBinding);

            var summaryBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(MultiSelectionBoundProperty.Summary)),
                Mode = BindingMode.OneWay,
                Source = customProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };

            BindingOperations.SetBinding(multiSelectionComboBox, MultiSelectDropDown.SummaryProperty, summaryBinding);

            var checkAllBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(MultiSelectionBoundProperty.CheckAll)),
                Mode = BindingMode.TwoWay,
                Source = customProperty,
            };

            BindingOperations.SetBinding(multiSelectionComboBox, MultiSelectDropDown.CheckAllProperty, checkAllBinding);

            var checkAllVisibleBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(MultiSelectionBoundProperty.CheckAllVisible)),
                Mode = BindingMode.TwoWay,
                Source = customProperty,
            };

            BindingOperations.SetBinding(multiSelectionComboBox, MultiSelectDropDown.CheckAllVisibleProperty, checkAllVisibleBinding);

            // CanSelect is the negation of IsReadOnly through BooleanOppositeConverter, so a
            // read-only property shows a drop-down that cannot change selections.
            var selectableBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(SelectionBoundProperty.IsReadOnly)),
                Mode = BindingMode.OneWay,
                Source = customProperty,
                Converter = new BooleanOppositeConverter()
            };

            BindingOperations.SetBinding(multiSelectionComboBox, MultiSelectDropDown.CanSelectProperty, selectableBinding);

            // No settings are passed, so the package reads the ItemsSource reference from the
            // property's own CustomControlSettings. A custom property that is not a
            // SelectionBoundProperty reaches the package as null and makes its constructor throw.
            var package = new SelectionPropertyEditorPackage(editor, customProperty as SelectionBoundProperty);
            _packages.Add(package);
        }

        public DependencyObject Create(IPropertyItem property)
        {
            return new MultiSelectDropDown()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Height = 22
            };
        }

        public void Detach(DependencyObject editor)
        {
            if (editor == null)
                return;

            BindingOperations.ClearBinding(editor, MultiSelectDropDown.ItemsSourceProperty);

            BindingOperations.ClearBinding(editor, MultiSelectDropDown.SummaryProperty);

            BindingOperations.ClearBinding(editor, MultiSelectDropDown.CheckAllProperty);
            
            BindingOperations.ClearBinding(editor, MultiSelectDropDown.CheckAllVisibleProperty);

            BindingOperations.ClearBinding(editor, MultiSelectDropDown.CanSelectProperty);

            // Matching is by reference. When no package matches, Remove(null) finds nothing and
            // the null-conditional call skips Dispose.
            var package = _packages.FirstOrDefault(p => p.EditorControl == editor);
            _packages.Remove(package);
            package?.Dispose();
        }
    }
}
