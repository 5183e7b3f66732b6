/*
 * Supplies property-grid editors that are either custom controls loaded by type name or, as a
 * fallback, the plain text box from AdvancedStringEditor. Create instantiates the named control
 * and records it in a PropertyPackage, which resolves @[Name] references in the property's control
 * settings and re-initializes the control whenever a referenced property accepts a value. Attach
 * binds the control and subscribes to validation and external-context events. The handlers find
 * the control through the packages registered in Create. Detach unbinds the control, unsubscribes
 * and disposes its package.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using NormeRex.Desktop.Controls.Core;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls.Editors
{
    /// <summary>
    /// A custom-property-editor that supports loading custom controls.
    /// </summary>
    /// <seealso cref="NormeRex.Desktop.Controls.Editors.ITypeEditor" />
    public class CustomControlEditor : ITypeEditor
    {
        public CustomControlEditor()
        {
            // The string editor handles every editor and property that is not a custom control.
            _stringEditor = new AdvancedStringEditor();
        }

        /// <summary>
        /// A control that implements IPropertyEditor gets its binding and events here; any other
        /// editor is passed to the string editor, which requires a TextBox.
        /// </summary>
        public void Attach(DependencyObject editor, IPropertyItem property)
        {
            var control = editor as IPropertyEditor;
            if (control != null)
            {
                var sourceObject = property.GetCustomProperty();

                // Validation requests from the property are redirected to the control by
                // OnValidationInvoked, which relies on the package created in Create.
                sourceObject.ValidationInvoked += OnValidationInvoked;

                control.Bind(sourceObject);

                // The current context is pushed right away, and later changes arrive through
                // OnExternalContextChanged.
                control.SetExternalContext(sourceObject.ExternalContext);
                sourceObject.ExternalContextChanged += OnExternalContextChanged;

                return;
            }

            _stringEditor.Attach(editor, property);
        }

        /// <summary>
        /// When the property names a custom control class, that control is built; on any failure,
        /// or when no class is named, a plain TextBox is returned.
        /// </summary>
        public DependencyObject Create(IPropertyItem property)
        {
            var oProperty = property.GetCustomProperty();
            if (oProperty?.HasCustomClassEditor == true)
            {
                try
                {
                    // The type is created with its parameterless constructor. A class name that
                    // does not resolve makes GetType return null, and the resulting exception is
                    // traced and handled by the fallback below.
                    var oEditor = Activator.CreateInstance(ResolveAssembly(oProperty.CustomControlAssembly)
                        .GetType(oProperty.CustomControlClass)) as IPropertyEditor;
                    var oEditorControl = oEditor as DependencyObject;
                    // The package is built inside the try block, so an exception from its
                    // constructor, such as a selected object that is not a
                    // GenericPropertyProviderObject, also leads to the text box fallback.
                    if (oEditor is DependencyObject)
                    {
                        _instances.Add(new PropertyPackage(property.SelectedObject as GenericPropertyProviderObject, oProperty, oEditor));
                    }

                    return oEditorControl;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }

            // This is reached when there is no custom class, or when loading or registering the
            // control threw.
            return _stringEditor.Create(property);
        }

        /// <summary>
        /// The name is a bare assembly name without an extension. Empty names and names equal,
        /// ignoring case, to the executing or entry assembly's file name reuse the loaded assembly.
        /// Any other name is loaded from the executing assembly's folder, so "Foo" becomes that
        /// folder plus Foo.dll.
        /// </summary>
        private Assembly ResolveAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return Assembly.GetExecutingAssembly();

            var executingAssemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            if (string.Equals(assemblyName, executingAssemblyName, StringComparison.OrdinalIgnoreCase))
                return Assembly.GetExecutingAssembly();

            var entryAssemblyName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            if (string.Equals(assemblyName, entryAssemblyName, StringComparison.OrdinalIgnoreCase))
                return Assembly.GetEntryAssembly();

            return Assembly.LoadFile(Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, assemblyName + ".dll"));
        }

        /// <summary>
        /// This mirrors Attach: it unbinds the control, clears its context, unsubscribes through
        /// the matching package, and then removes and disposes that package.
        /// </summary>
        public void Detach(DependencyObject editor)
        {
            var control = editor as IPropertyEditor;
            if (control != null)
            {
                control.ClearBinding();
                control.SetExternalContext(null);

                // The package is matched to the control by reference. If no package matches, the
                // method returns before any event is unsubscribed.
                var pack = _instances.FirstOrDefault(p => p.Control == control);
                if (pack == null) return;

                var oProp = pack?.Property;
                if (oProp != null)
                {
                    oProp.ValidationInvoked -= OnValidationInvoked;
                    oProp.ExternalContextChanged -= OnExternalContextChanged;
                }

                // Disposing the package removes its own ValueAccepted subscriptions from the
                // referenced properties.
                _instances.Remove(pack);
                pack.Dispose();

                return;
            }

            _stringEditor.Detach(editor);
        }

        /// <summary>
        /// The event arguments are filled with the editor control and the name of its
        /// ValidateCurrentValue method, so the raiser can call validation on that control.
        /// </summary>
        private void OnValidationInvoked(object sender, ValidationInvokedEventArgs e)
        {
            // Sender must be a BoundPropertyBase, because the cast throws otherwise; packages are
            // matched by reference.
            var pack = _instances.FirstOrDefault(i => i.Property == (BoundPropertyBase)sender);
            if (pack != null)
            {
                e.Context = pack.Control;
                e.ValidationMethod = nameof(IPropertyEditor.ValidateCurrentValue);
            }
        }

        /// <summary>
        /// Only the control whose package holds this exact property receives the new context; if no
        /// package matches, nothing happens.
        /// </summary>
        private void OnExternalContextChanged(BoundPropertyBase sender, IExternalContext externalContext)
        {
            _instances.FirstOrDefault(i => i.Property == sender)?.Control?.SetExternalContext(externalContext);
        }

        /// <summary>
        /// There is one entry per custom control created, and each lookup is a linear search by
        /// control or by property.
        /// </summary>
        private readonly List<PropertyPackage> _instances = new List<PropertyPackage>();
        private readonly AdvancedStringEditor _stringEditor;

        /// <summary>
        /// A property package that participates in the (constraint-based) expression-enhanced 
        /// editor configuration.
        /// </summary>
        private class PropertyPackage : IDisposable
        {
            /// <summary>
            /// The references
            /// </summary>
            private readonly List<BoundPropertyBase> _references = new List<BoundPropertyBase>();
            // example: @[OtherPropertyName]
            // name has to be in brackets
            private const string ReferenceExpression = @"@\[([\w\s]+)\]";

            /// <summary>
            /// Initializes a new instance of the <see cref="PropertyPackage"/> class.
            /// </summary>
            /// <param name="host">The host.</param>
            /// <param name="property">The property.</param>
            /// <param name="control">The control.</param>
            /// <exception cref="System.ArgumentNullException">
            /// host
            /// or
            /// property
            /// or
            /// control
            /// </exception>
            public PropertyPackage(GenericPropertyProviderObject host, BoundPropertyBase property, IPropertyEditor control)
            {
                // A null host is rejected because reference names are resolved against the host's
                // other properties.
                if (host == null)
                    throw new ArgumentNullException(nameof(host));

                Property = property ?? throw new ArgumentNullException(nameof(property));
                Control = control ?? throw new ArgumentNullException(nameof(control));

                // The pattern captures the name inside @[...], which may contain word characters
                // and spaces, so "min=@[Lower Limit]" yields "Lower Limit". Null settings are
                // treated as empty and produce no references.
                var references = Regex.Matches(Property.CustomControlSettings ?? string.Empty, ReferenceExpression);
                for (var i = 0; i < references.Count; i++)
                {
                    var match = references[i];
                    var propName = match.Groups[1].Value;

                    // The match on Name is exact, and unknown names are skipped, so they stay as
                    // literal text in the evaluated settings.
                    var externalProperty = host.GetCustomProperties().FirstOrDefault(p => p.Name == propName);
                    if (externalProperty == null) continue;

                    var boundComponent = host.GetMatchingProperty(externalProperty);

                    // Only successful sets raise ValueAccepted, so a rejected value in the
                    // referenced property does not re-initialize this control.
                    boundComponent.ValueAccepted += OnReferencedPropertyValueAccepted;
                    _references.Add(boundComponent);
                }

                // The control gets its first settings during construction, before Attach binds it.
                Control.Initialize(EvaluateSettings());
            }

            /// <summary>
            /// Gets the control.
            /// </summary>
            /// <value>
            /// The control.
            /// </value>
            public IPropertyEditor Control { get; }

            /// <summary>
            /// Gets the property.
            /// </summary>
            /// <value>
            /// The property.
            /// </value>
            public BoundPropertyBase Property { get; }

            private void OnReferencedPropertyValueAccepted(BoundPropertyBase sender, object value)
            {
                Control.Initialize(EvaluateSettings());
            }

            /// <summary>
            /// Each @[Name] is replaced with the referenced property's serialized value:
            /// "max=@[Limit]" with Limit stored as 10 becomes "max=10". With null settings and no
            /// references, null is returned.
            /// </summary>
            private string EvaluateSettings()
            {
                var settings = Property.CustomControlSettings;
                foreach (var reference in _references)
                {
                    settings = settings.Replace("@[" + reference.Name + "]", reference.GetValueSerialized());
                }

                return settings;
            }

            private void ReleaseUnmanagedResources()
            {
                foreach (var reference in _references)
                {
                    reference.ValueAccepted -= OnReferencedPropertyValueAccepted;
                }
            }

            /// <summary>
            /// Unsubscribing here and suppressing finalization means the handlers are removed only
            /// once. The finalizer covers packages that are never disposed.
            /// </summary>
            public void Dispose()
            {
                ReleaseUnmanagedResources();
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Finalizes an instance of the <see cref="PropertyPackage"/> class.
            /// </summary>
            ~PropertyPackage()
            {
                ReleaseUnmanagedResources();
            }
        }

    }

}
