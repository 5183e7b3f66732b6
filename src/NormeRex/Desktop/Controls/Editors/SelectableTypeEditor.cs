/*
 * Edits a single-choice selection-bound property with a TemplatedComboBox whose items, selected
 * index and enabled state are bound to the item's custom property. Attach also creates a
 * SelectionPropertyEditorPackage that reloads the items from the external context. It hands that
 * package the CustomControlSettings after each @[Name] reference has been replaced by the
 * serialized value of the matching property on the selected object. Detach clears the three
 * bindings and disposes that package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.Controls.Core;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Desktop.Editors;
using NormeRex.Desktop.Tools.Converters;

namespace NormeRex.Desktop.Controls.Editors
{
    internal class SelectableTypeEditor : ITypeEditor
    {
        readonly List<SelectionPropertyEditorPackage> _packages = new List<SelectionPropertyEditorPackage>();

        public void Attach(DependencyObject editor, IPropertyItem info)
        {
            if (!(editor is ComboBox selectionCombo))
            {
                throw new ArgumentNullException(nameof(selectionCombo));
            }

            var customProperty = info.GetCustomProperty();

            // Sets the enabled state at once, true when the custom property is null; the binding
            // set below then replaces this value and keeps it following IsReadOnly.
            selectionCombo.IsEnabled = customProperty?.IsReadOnly != true;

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

            BindingOperations.SetBinding(selectionCombo, ItemsControl.ItemsSourceProperty, itemsBinding);

            // Two-way, so choosing an entry in the combo writes the index back to
            // SelectedItemIndex.
            var indexBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(SingleSelectionBoundProperty.SelectedItemIndex)),
                Mode = BindingMode.TwoWay,
                Source = customProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };

            BindingOperations.SetBinding(selectionCombo, Selector.SelectedIndexProperty, indexBinding);

            var selectableBinding = new Binding
            {
                Path = new PropertyPath(
                    nameof(SelectionBoundProperty.IsReadOnly)),
                Mode = BindingMode.OneWay,
                Source = customProperty,
                Converter = new BooleanOppositeConverter()
            };

            BindingOperations.SetBinding(selectionCombo, UIElement.IsEnabledProperty, selectableBinding);

            // The package reads the settings with their references resolved; the property's own
            // settings keep the references.
            var package = new SelectionPropertyEditorPackage(editor, customProperty as SelectionBoundProperty, ResolveReferences(info));
            _packages.Add(package);
        }


        public DependencyObject Create(IPropertyItem property)

        {
            // The package only compares old and new items when the control is a TemplatedComboBox,
            // which is what this method produces.
            return new TemplatedComboBox();
        }

        public void Detach(DependencyObject editor)
        {
            if (editor == null)
                return;

            BindingOperations.ClearBinding(editor, Selector.SelectedIndexProperty);

            BindingOperations.ClearBinding(editor, ItemsControl.ItemsSourceProperty);

            BindingOperations.ClearBinding(editor, UIElement.IsEnabledProperty);

            var package = _packages.FirstOrDefault(p => Equals(p.EditorControl, editor));
            _packages.Remove(package);
            package?.Dispose();
        }

        /// <summary>
        /// Each match of the pattern is a token @[Name], with Name made of word characters and
        /// whitespace. For example, settings ItemsSource=Lists[@[Region]], where the linked Region
        /// property serializes to 2, become ItemsSource=Lists[2].
        /// </summary>
        string ResolveReferences(IPropertyItem property)
        {
            var pattern = "@\\[([\\w\\s]+)\\]";
            var settings = property.GetCustomProperty().CustomControlSettings ?? string.Empty;
            var matches = Regex.Matches(settings, pattern);
            for (var matchCounter = 0; matchCounter < matches.Count; matchCounter++)
            {
                var propName = matches[matchCounter].Groups[1].Value;
                // Names are compared with ordinal, case-sensitive equality. When the selected
                // object is not a GenericPropertyProviderObject, or no property has that name, the
                // token stays in the string unchanged.
                var prop = (property.SelectedObject as GenericPropertyProviderObject)?.GetCustomProperties()
                    .FirstOrDefault(p => p.Name.Equals(propName));
                if (prop == null)
                    continue;
                var linkProperty = ((GenericPropertyProviderObject)property.SelectedObject).GetMatchingProperty(prop);
                // Replace changes every occurrence of the token at once, so a name used twice is
                // replaced on its first match and later matches find nothing left to replace.
                settings = settings.Replace($"@[{prop.Name}]", linkProperty.GetValueSerialized());
            }

            return settings;
        }
    }
}
