/*
 * Presents several bound properties as one composite entry that holds no value of its own. The
 * children are exposed through Bindings, and each child's change, context, validation, accepted
 * and updated events are re-raised as this object's own. GetValue, SetValue and GetValueSerialized
 * therefore carry no data.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls.Core;
using NormeRex.PlugIns.PropertyGrid;

#endregion

namespace NormeRex.Desktop.Controls.CustomProperties
{
    internal class CombineBoundProperty : BoundPropertyBase, ICompositeBinding
    {
        /// <summary>
        /// The same collection instance is handed out by Bindings. It is filled only in the
        /// constructor.
        /// </summary>
        private readonly ObservableCollection<BoundPropertyBase> _properties = new ObservableCollection<BoundPropertyBase>();

        public CombineBoundProperty(IEnumerable<BoundPropertyBase> properties, BindingsCategoryProperty property, XmlDocument document, BindingsCategory category)
            : base(property, document, category)
        {
            // Each child is subscribed to all five events before it is added, so no child joins
            // the collection without its events being relayed.
            foreach (var propertyBase in properties)
            {
                propertyBase.PropertyChanged += ValueOnPropertyChanged;
                propertyBase.ExternalContextChanged += ValueOnExternalContextChanged;
                propertyBase.ValidationInvoked += ValueOnValidationInvoked;
                propertyBase.ValueAccepted += ValueOnValueAccepted;
                propertyBase.ValueUpdated += ValueOnValueUpdated;
                _properties.Add(propertyBase);
            }
        }

        /// <summary>
        /// Returns the child properties themselves as the binding sources, typed read-only.
        /// </summary>
        public IReadOnlyList<IBindingSourceBase> Bindings => _properties;

        private void ValueOnValueUpdated(BoundPropertyBase boundPropertyBase, object o)
        {
            RaiseValueUpdated(o);
        }

        private void ValueOnValueAccepted(BoundPropertyBase boundPropertyBase, object o)
        {
            RaiseValueAccepted(o);
        }

        private void ValueOnValidationInvoked(object? sender, ValidationInvokedEventArgs validationInvokedEventArgs)
        {
            // The value validated is the sending child's value, or null when the sender is not a
            // BoundPropertyBase. The resulting message overwrites _errorMessageOverride, so the
            // child validated last decides the message.
            RaiseExternalValidationInvoked((sender as BoundPropertyBase)?.GetValue(), out _errorMessageOverride);
        }

        private void ValueOnExternalContextChanged(BoundPropertyBase boundPropertyBase, IExternalContext externalContext)
        {
            RaiseExternalContextChanged(externalContext);
        }

        /// <summary>
        /// Only the property name is forwarded, so listeners see this composite as the sender
        /// rather than the child.
        /// </summary>
        private void ValueOnPropertyChanged(object? sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            RaisePropertyChanged(propertyChangedEventArgs.PropertyName);
        }
        
        /// <summary>
        /// Reports the same marker type and description as MultiBoundProperty.
        /// </summary>
        public override Type PropertyType => typeof(CustomClassEditorMarker);

        public override string PropertyTypeDescription => CustomControlClass;

        public override object GetValue()
        {
            return null!; // not used
        }

        public override void SetValue(object value)
        {
            // not used
        }

        /// <summary>
        /// As <see cref="GetValue" />: no stored text of its own.
        /// </summary>
        public override string GetValueSerialized() => null;
    }
}
