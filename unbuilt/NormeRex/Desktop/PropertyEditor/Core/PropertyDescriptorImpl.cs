/*
 * Wraps a BoundPropertyBase as a component-model PropertyDescriptor for
 * GenericPropertyProviderObject, forwarding value reads and writes to that object by the
 * property's name.
 */
using System;
using System.ComponentModel;
using NormeRex.Desktop.PropertyEditor.CustomProperties;

namespace NormeRex.Desktop.PropertyEditor.Core
{
    internal class PropertyDescriptorImpl : PropertyDescriptor
    {
        private readonly BoundPropertyBase _boundPropertyBase;
        private readonly Attribute[] _attributes;

        /// <summary>
        /// The base constructor gets no attributes; the fixed array built below is returned through
        /// Attributes and AttributeArray instead.
        /// </summary>
        public PropertyDescriptorImpl(BoundPropertyBase boundPropertyBase)
            : base(boundPropertyBase.Name, new Attribute[0])
        {
            _boundPropertyBase = boundPropertyBase;
            // Category and display name are the plain values, without the semicolon-packed extras
            // that CustomPropertyInfo adds.
            _attributes = new Attribute[]
            {
                new CategoryAttribute(_boundPropertyBase.Category),
                new DisplayNameAttribute(_boundPropertyBase.Name),
                new DescriptionAttribute(_boundPropertyBase.Description),
                new BrowsableAttribute(true),
                new EditorBrowsableAttribute(EditorBrowsableState.Always),
            };
        }

        public override AttributeCollection Attributes => new AttributeCollection(_attributes);
        public override string Category => _boundPropertyBase.Category;

        /// <summary>
        /// The setter discards assignments, so any assignment from the base class leaves this array
        /// unchanged.
        /// </summary>
        protected override Attribute[] AttributeArray {
            get { return _attributes; }
            set {}
        }

        /// <summary>
        /// Resetting is unsupported: this returns false and ResetValue throws.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return (component as GenericPropertyProviderObject)?.GetPropertyValue(Name);
            }

        public override void ResetValue(object component)
        {
            throw new System.NotSupportedException();
        }

        public override void SetValue(object component, object value)
        {
            (component as GenericPropertyProviderObject)?.SetPropertyValue(Name, value);
        }

        /// <summary>
        /// Returning false reports that the value never needs serializing.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType => typeof(GenericPropertyProviderObject);

        public override bool IsReadOnly => false;

        public override Type PropertyType => _boundPropertyBase.PropertyType;

        
    }
}
