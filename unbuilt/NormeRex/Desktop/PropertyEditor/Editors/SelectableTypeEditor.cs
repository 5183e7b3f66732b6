/*
 * Edits a single-choice property in the property grid through a TemplatedComboBox. Attach binds
 * the combo's items one-way and its selected index two-way to the custom property, then creates a
 * SelectionPropertyEditorPackage that keeps the items filled. Detach clears both bindings and
 * disposes the matching package. Before the package reads the control settings, ResolveReferences
 * replaces each @[Name] token with the serialized current value of the property with that name on
 * the selected object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.PropertyEditor.Helpers;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    internal class SelectableTypeEditor : ITypeEditor
    {
        /// <summary>
        /// Packages for attached controls, removed one by one as their controls are detached.
        /// </summary>
        private readonly List<SelectionPropertyEditorPackage> _packages = new List<SelectionPropertyEditorPackage>();

	    public void Attach(DependencyObject editor, PropertyItem info)
        {
            var combo = editor as ComboBox;
            if (combo == null)
            {
                throw new ArgumentNullException("selectionCombo");
            }
            
            var selectionProperty = info.GetCustomProperty();
            
            // Only an explicit true IsReadOnly disables the combo; a missing custom property
            // leaves it enabled.
            combo.IsEnabled = selectionProperty?.IsReadOnly != true;

            var itemsSourceBinding = new Binding("Items")
            {
                Mode = BindingMode.OneWay,
                Source = selectionProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            BindingOperations.SetBinding(combo, ItemsControl.ItemsSourceProperty, itemsSourceBinding);            

            var selectedValueBinding = new Binding("SelectedItemIndex")
            {
                Mode = BindingMode.TwoWay,
				Source = selectionProperty,
                ValidatesOnExceptions = true,
                ValidatesOnDataErrors = true,
                NotifyOnValidationError = true
            };
            // Two-way, so choosing an entry writes its index back to SelectedItemIndex.
            BindingOperations.SetBinding(combo, Selector.SelectedIndexProperty, selectedValueBinding);

            var currentEditor = editor;
            // The package reads the settings with their references resolved; the property's own
            // settings keep the references.
            var package = new SelectionPropertyEditorPackage(currentEditor, selectionProperty as SelectionBoundProperty, ResolveReferences(info));
            _packages.Add(package);
        }

        public DependencyObject Create(PropertyItem property)
        {
            // The package compares new items with the control's current items only when the
            // control is a TemplatedComboBox, so this editor skips refills that would change
            // nothing.
            return new TemplatedComboBox();
        }

        public void Detach(DependencyObject editor)
        {
            if (editor != null)
            {
                BindingOperations.ClearBinding(editor, Selector.SelectedIndexProperty);
                BindingOperations.ClearBinding(editor, ItemsControl.ItemsSourceProperty);

                var package = _packages.FirstOrDefault(p => Equals(p.EditorControl, editor));
                _packages.Remove(package);
                package?.Dispose();
            }
        }

        private string ResolveReferences(PropertyItem property)
        {
            // Group 1 captures the name between @[ and ], made of letters, digits, underscores and
            // whitespace.
            var propertyNameRegexMatch = @"@\[([\w\s]+)\]";
            var settings = property.GetCustomProperty().CustomControlSettings ?? string.Empty;
            var matches = Regex.Matches(settings, propertyNameRegexMatch);

            for (var i = 0; i < matches.Count; i++)
            {
                var propName = matches[i].Groups[1].Value;
                var propertyInfo = (property.SelectedObject as GenericPropertyProviderObject)
                        ?.GetCustomProperties().FirstOrDefault(p => p.Name.Equals(propName));

                if (propertyInfo != null)
                {
                    // Replace swaps every occurrence of the token, so settings Max=@[Limit], where
                    // Limit serializes to 10, become Max=10. A token keeps its text when no
                    // property has that exact name or when the selected object is not a
                    // GenericPropertyProviderObject.
                    var property1 = ((GenericPropertyProviderObject)property.SelectedObject).GetMatchingProperty(propertyInfo);
                    settings = settings.Replace(
                        string.Format("@[{0}]", propertyInfo.Name),
                        property1.GetValueSerialized());
                }
            }

            return settings;
        }
    }
}
