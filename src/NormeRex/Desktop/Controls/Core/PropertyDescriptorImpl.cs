/*
 * Gives a bound property a PropertyDescriptor for the component-model type descriptor. Its
 * attribute set is fixed at construction. Reads and writes go to GenericPropertyProviderObject by
 * name, and it reports that values can be neither reset nor serialized.
 */
using NormeRex.Desktop.Controls.CustomProperties;
using System;
using System.ComponentModel;

namespace NormeRex.Desktop.Controls.Core
{
    internal class PropertyDescriptorImpl : PropertyDescriptor
    {
        #region .ctor

        /// <summary>
        /// The base receives an empty attribute array. The actual attributes come from the
        /// AttributeArray override below. Unlike CustomPropertyInfo, the category and display name
        /// here are plain, not ';'-packed.
        /// </summary>
        public PropertyDescriptorImpl(BoundPropertyBase boundPropertyBase) : base(boundPropertyBase.Name, new Attribute[] { })
        {
            _boundPropertyBase = boundPropertyBase;

            _attributes = new Attribute[]
            {
                new CategoryAttribute(_boundPropertyBase.Category),
                new DisplayNameAttribute(_boundPropertyBase.Name),
                new DescriptionAttribute(_boundPropertyBase.Description),
                new BrowsableAttribute(true),
                new EditorBrowsableAttribute(EditorBrowsableState.Always)
            };
        }

        #endregion

        #region public overrides

        /// <summary>
        /// Each call wraps the same fixed array in a new collection.
        /// </summary>
        public override AttributeCollection Attributes => new AttributeCollection(_attributes);
        public override string Category => _boundPropertyBase.Category;

        protected override Attribute[] AttributeArray
        {
            get => _attributes;
            // The setter discards assignments, so the base class cannot replace the fixed
            // attributes.
            set { }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // A component that is not a provider gives null. SetValue below ignores such
            // components in the same way.
            return (component as GenericPropertyProviderObject)?.GetPropertyValue(Name);
        }

        public override void ResetValue(object component)
        {
            // CanResetValue is false, so callers that honour it never reach this call.
            throw new NotSupportedException();
        }

        public override void SetValue(object component, object value)
        {
            (component as GenericPropertyProviderObject)?.SetPropertyValue(Name, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType => typeof(GenericPropertyProviderObject);
        public override bool IsReadOnly => false;
        public override Type PropertyType => _boundPropertyBase.PropertyType;
        #endregion
        #region private fields

        private readonly BoundPropertyBase _boundPropertyBase;
        private readonly Attribute[] _attributes;
        #endregion
    }
}
