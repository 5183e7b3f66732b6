/*
 * Groups several bound properties into one composite entry. The constructor subscribes to five
 * events on each child and re-raises each one as the composite's own, so listeners of the group
 * see property changes, context switches, validation, and accepted and updated values from any
 * child. The composite holds no value of its own: it reports the custom class editor marker as its
 * type, and it exposes the children through Properties for an editor to show.
 */
namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml;
    using NormeRex.Data.Xml;
    using NormeRex.Desktop.PropertyEditor.Core;
    using NormeRex.PlugIns.Interfaces.Desktop;

    internal class MultiBoundProperty : BoundPropertyBase
    {
        private readonly ObservableCollection<BoundPropertyBase> _properties = new ObservableCollection<BoundPropertyBase>();

        public MultiBoundProperty(IEnumerable<BoundPropertyBase> properties, BindingsCategoryProperty property, XmlDocument document, BindingsCategory category)
            : base(property, document, category)
        {
            // Children are kept in the order the input sequence yields them.
            foreach (var p in properties)
            {
                p.PropertyChanged += ValueOnPropertyChanged;
                p.ExternalContextChanged += ValueOnExternalContextChanged;
                p.ValidationInvoked += ValueOnValidationInvoked;
                p.ValueAccepted += ValueOnValueAccepted;
                p.ValueUpdated += ValueOnValueUpdated;
                _properties.Add(p);
            }
        }

        public IEnumerable<BoundPropertyBase> Properties => _properties;

        private void ValueOnValueUpdated(BoundPropertyBase boundPropertyBase, object o)
            => RaiseValueUpdated(o);

        private void ValueOnValueAccepted(BoundPropertyBase boundPropertyBase, object o)
            => RaiseValueAccepted(o);

        private void ValueOnValidationInvoked(object sender, ValidationInvokedEventArgs validationInvokedEventArgs)
        {
            // The sender's value goes to external validation, and the error text it returns is
            // stored in this composite's override field; a sender that is not a bound property
            // gives a null value.
            var val = (sender as BoundPropertyBase)?.GetValue();
            RaiseExternalValidationInvoked(val, out _errorMessageOverride);
        }

        private void ValueOnExternalContextChanged(BoundPropertyBase boundPropertyBase, IExternalContext externalContext)
            => RaiseExternalContextChanged(externalContext);

        private void ValueOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
            => RaisePropertyChanged(propertyChangedEventArgs.PropertyName);

        public override Type PropertyType => typeof(CustomClassEditorMarker);

        public override string PropertyTypeDescription => CustomControlClass;

        /// <summary>
        /// The group has no single value, so reads yield null and writes are ignored; the children
        /// carry the real values.
        /// </summary>
        public override object GetValue() => null;
        public override void SetValue(object value) { }

        public override string GetValueSerialized() => throw new NotSupportedException();
    }
}
