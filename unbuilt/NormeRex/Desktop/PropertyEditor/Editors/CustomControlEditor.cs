/*
 * Property grid editor that hosts a control implementing ICustomPropertyEditorControl, created by
 * reflection from the assembly and class a bound property names, and falls back to
 * AdvancedStringEditor otherwise. Create instantiates the control and records it with its property
 * in a PropertyPackage; Attach wires value or selection bindings plus external-context and
 * validation events; Detach unwires them and drops the package. Each package also resolves @[Name]
 * references in the property's control settings against sibling properties and reinitializes the
 * control whenever one of them accepts a new value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;

using NormeRex.Desktop.PropertyEditor.Core;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using NormeRex.Desktop.PropertyEditor.Helpers;
using NormeRex.PlugIns.Interfaces.Desktop;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Editors
{
    /// <summary>
    /// Editor that hosts a custom control implementing <see cref="ICustomPropertyEditorControl"/> for a property.
    /// Falls back to the standard string editor when no custom control can be created.
    /// </summary>
    public class CustomControlEditor : ITypeEditor
    {
        #region Classes

        /// <summary>
        /// Ties one created control to its property and to the sibling properties its settings text
        /// refers to.
        /// </summary>
        private class PropertyPackage
        {
            #region Constants

            /// <summary>
            /// Matches @[...] with letters, digits, underscores or whitespace inside, e.g. "@[Max
            /// Value]" captures "Max Value" in group 1.
            /// </summary>
            private const string ReferenceExpression = @"@\[([\w\s]+)\]";

            #endregion

            #region Fields

            private readonly ICustomPropertyEditorControl _control;

            private readonly BoundPropertyBase _property;

            private readonly List<BoundPropertyBase> _references = new List<BoundPropertyBase>();

            #endregion

            #region Constructors and Destructors

            public PropertyPackage(GenericPropertyProviderObject host, BoundPropertyBase property, ICustomPropertyEditorControl control)
            {
                if (host == null)
                {
                    throw new ArgumentNullException("host");
                }

                if (property == null)
                {
                    throw new ArgumentNullException("property");
                }

                if (control == null)
                {
                    throw new ArgumentNullException("control");
                }

                _property = property;
                _control = control;

                // Null settings are matched as empty text, so no references are collected.
                var matches = Regex.Matches(_property.CustomControlSettings ?? "", ReferenceExpression);
                for (var i = 0; i < matches.Count; i++)
                {
                    Match match = matches[i];

                    var propName = match.Groups[1].Value;
                    // Names with no custom property of that name on the host are skipped and
                    // remain as literal text in the settings.
                    PropertyInfo referencedPropertyInfo = host.GetCustomProperties().FirstOrDefault(p => p.Name == propName);
                    if (referencedPropertyInfo != null)
                    {
                        var referencedProperty = host.GetMatchingProperty(referencedPropertyInfo);
                        // Each found reference is watched so that a change to it re-runs the
                        // settings substitution.
                        referencedProperty.ValueAccepted += OnReferencedPropertyValueAccepted;
                        _references.Add(referencedProperty);
                    }
                }

                // The control is initialized once here, with references already substituted.
                _control.Initialize(EvaluateSettings());
            }

            /// <summary>
            /// Removes the ValueAccepted handlers this package added in its constructor.
            /// </summary>
            ~PropertyPackage()
            {
                foreach (BoundPropertyBase referencedProperty in _references)
                {
                    referencedProperty.ValueAccepted -= OnReferencedPropertyValueAccepted;
                }
            }

            #endregion

            #region Public Properties

            public ICustomPropertyEditorControl Control => _control;

            public BoundPropertyBase Property => _property;

            #endregion

            #region Event Handling Methods

            private void OnReferencedPropertyValueAccepted(BoundPropertyBase sender, object value)
            {
                // Rebuilds the whole settings string from current values rather than patching only
                // the changed reference.
                _control.Initialize(EvaluateSettings());
            }

            #endregion

            #region Methods

            /// <summary>
            /// Replaces every "@[Name]" with that property's serialized value, e.g. "max=@[Limit]"
            /// with Limit serialized as "10" becomes "max=10"; null settings have no references and
            /// come back null.
            /// </summary>
            private string EvaluateSettings()
            {
                var result = _property.CustomControlSettings;

                foreach (BoundPropertyBase referencedProperty in _references)
                {
                    result = result.Replace(string.Format("@[{0}]", referencedProperty.Name), referencedProperty.GetValueSerialized());
                }

                return result;
            }

            #endregion
        }

        #endregion
        #region Fields
        /// <summary>
        /// One package per control produced by Create; Detach and the event handlers look controls
        /// and properties up here.
        /// </summary>
        private readonly List<PropertyPackage> _instances = new List<PropertyPackage>();

        /// <summary>
        /// Used for both creation and binding whenever the property has no working custom control.
        /// </summary>
        private readonly AdvancedStringEditor _stringEditor = new AdvancedStringEditor();

        #endregion

        public void Attach(DependencyObject editor, PropertyItem info)
        {
            
          if (editor is ICustomPropertyEditorControl)
            {
                // The bound property is looked up from the grid item again here, not taken from
                // the package made in Create.
                var p = info.GetCustomProperty();

                var control = (ICustomPropertyEditorControl)editor;

                // A property that cannot be found counts as writable.
                var impliedReadOnly = info.GetCustomProperty()?.IsReadOnly ?? false;
                                        
                    // Selection properties bind the control to an item list and a selected index
                    // instead of a single value.
                    if (p is SelectionBoundProperty)
                    {
                        control.SetupSingleSelectionBinding(p, "Items", "SelectedItemIndex");
                    }
                    else
                    {
                        control.SetupValueBinding(p, "Value", impliedReadOnly == false);
                    }

                    // Multi properties get a second value binding on Properties, in addition to
                    // the Value binding above.
                    if (p is MultiBoundProperty)
                    {
                        control.SetupValueBinding(p, "Properties", impliedReadOnly == false);
                    }              


                // The current context is pushed first; OnExternalContextChanged forwards later
                // changes through the package list.
                control.SetExternalContext(p.ExternalContext);
                p.ExternalContextChanged += OnExternalContextChanged;

                p.ValidationInvoked += OnValidationInvoked;

                return;
            }

            // Editors that are not custom controls, such as the TextBox fallback from Create, go
            // through the string editor.
            _stringEditor.Attach(editor, info);
        }

        public DependencyObject Create(PropertyItem property)
        {
            var p = property.GetCustomProperty();

            // Only properties flagged with a custom class editor try reflection; the rest go
            // straight to the string editor.
            if (p?.HasCustomClassEditor == true)
            {
                try
                {
                    // An unknown class name makes GetType return null and Activator throw; the
                    // catch below then falls back to a text box.
                    var customPropertyInstance = Activator.CreateInstance(ResolveAssembly(p.CustomControlAssembly).GetType(p.CustomControlClass)) as ICustomPropertyEditorControl;
                    var dependencyObject = customPropertyInstance as DependencyObject;

                    if (customPropertyInstance is DependencyObject)
                    {
                        // A package is made only for controls that are also DependencyObjects, and
                        // its constructor throws if the selected object or control is null, which
                        // is also caught.
                        _instances.Add(new PropertyPackage(property.SelectedObject as GenericPropertyProviderObject, p, customPropertyInstance));
                    }

                    return dependencyObject;
                    }
                catch (Exception e)
                {
                    Trace.WriteLine(e.ToString());
                }
            }

            return _stringEditor.Create(property);
        }

        /// <summary>
        /// An empty name or one equal, ignoring case, to the executing or entry assembly's file
        /// name without extension returns that loaded assembly; any other name loads
        /// "&lt;name&gt;.dll" from the executing assembly's folder, e.g. "Foo" gives Foo.dll beside
        /// it.
        /// </summary>
        private Assembly ResolveAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
            {
                return Assembly.GetExecutingAssembly();
            }

            var exeName= Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            if (String.Equals(assemblyName, exeName, StringComparison.OrdinalIgnoreCase))
            {
                return Assembly.GetExecutingAssembly();
            }

            var entryName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            if (String.Equals(assemblyName, entryName, StringComparison.OrdinalIgnoreCase))
            {
                return Assembly.GetEntryAssembly();
            }

            return Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? String.Empty, string.Format("{0}.dll", assemblyName)));
        }

        public void Detach(DependencyObject editor)
        {
            if (editor is ICustomPropertyEditorControl)
            {
                var control = (ICustomPropertyEditorControl)editor;

                // The binding is cleared even when no package is found for this control.
                control.ClearValueBinding();

                PropertyPackage instance = _instances.FirstOrDefault(package => package.Control == control);
                BoundPropertyBase p = instance?.Property;
                if (p != null)
                {
                    p.ValidationInvoked -= OnValidationInvoked;
                    p.ExternalContextChanged -= OnExternalContextChanged;
                }

                // Removing the package ends event forwarding for this control; List.Remove with
                // null is a harmless no-op.
                _instances.Remove(instance);

                return;
            }

            _stringEditor.Detach(editor);
        }

        /// <summary>
        /// Lets the custom control validate its own property: the event arguments receive the
        /// control as Context and "ValidateCurrentValue" as the method name; properties without a
        /// package leave them unchanged.
        /// </summary>
        private void OnValidationInvoked(object sender, ValidationInvokedEventArgs e)
        {
            var instance = _instances.FirstOrDefault(i => i.Property == (BoundPropertyBase)sender);
            if (instance != null)
            {
                e.Context = instance.Control;
                e.ValidationMethod = "ValidateCurrentValue";
            }
        }

        private void OnExternalContextChanged(BoundPropertyBase sender, IExternalContext externalContext)
        {
            // Forwards the new context only to the control whose package holds this exact property
            // instance.
            _instances.FirstOrDefault(i => i.Property == sender)?.Control?.SetExternalContext(externalContext);
        }
    }
}
