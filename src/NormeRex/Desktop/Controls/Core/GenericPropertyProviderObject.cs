/*
 * Root object the property grid binds to. It holds a list of bound properties and exposes it in
 * two parallel forms: PropertyDescriptors for the type-descriptor model and PropertyInfo objects
 * for reflection-style consumers. Both forms route get and set back here by property name. It also
 * keeps an in-memory record of which categories were expanded or collapsed.
 */
using NormeRex.Desktop.Controls.CustomProperties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace NormeRex.Desktop.Controls.Core
{
    /// <summary>
    ///     Class for the object hierarchy behind the property grid. The property grid binds to this root container
    ///     object.
    /// </summary>
    internal class GenericPropertyProviderObject : CustomTypeDescriptor, ICustomPropertyProvider, IHasCategories
    {
        #region private fields

        /// <summary>
        ///     The properties
        /// </summary>
        private readonly List<BoundPropertyBase> _properties;

        /// <summary>
        ///     The property descriptor collection
        /// </summary>
        private readonly PropertyDescriptorCollection _propertyDescriptorCollection;

        /// <summary>
        ///     The property information collection
        /// </summary>
        private readonly PropertyInfo[] _propertyInfoCollection;

        /// <summary>
        /// Keyed by category name. A category is present only after SetCategoryIsExpanded has been
        /// called for it.
        /// </summary>
        private readonly Dictionary<string, bool> _categoryRuntimeStates = new Dictionary<string, bool>();

        #endregion

        #region internal properties

        internal IEnumerable<BoundPropertyBase> BoundProperties => _properties;
        /// <summary>
        /// Gives null for any PropertyInfo that was not created as a CustomPropertyInfo.
        /// </summary>
        internal BoundPropertyBase GetMatchingProperty(PropertyInfo propertyInfo) => (propertyInfo as CustomPropertyInfo)?.BaseProperty;
        #endregion

        #region ctor

        public GenericPropertyProviderObject(IEnumerable<BoundPropertyBase> properties)
        {
            // The input is copied into a list, and both wrapper collections are built from it
            // once, in the same order. Later changes to the source sequence are not reflected.
            _properties = new List<BoundPropertyBase>(properties);
            // ReSharper disable once CoVariantArrayConversion
            _propertyDescriptorCollection = new PropertyDescriptorCollection(_properties.Select(p => (PropertyDescriptor)new PropertyDescriptorImpl(p)).ToArray());
            _propertyInfoCollection = _properties.Select(p => (PropertyInfo)new CustomPropertyInfo(p)).ToArray();
        }

        #endregion

        #region public methods

        public object GetPropertyValue(string propertyName)
        {
            // Looks up by name with the first match winning, so a later property sharing a name
            // cannot be reached. An unknown name gives null.
            return _properties.FirstOrDefault(p => p.Name == propertyName)?.GetValue();
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            // A name that matches no property is ignored without error.
            _properties.FirstOrDefault(p => p.Name == propertyName)?.SetValue(value);
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return _propertyDescriptorCollection;
        }

        public PropertyInfo[] GetCustomProperties()
        {
            return _propertyInfoCollection;
        }

        public bool? GetCategoryIsExpanded(string category)
        {
            // Null means no state has been recorded, which is distinct from false (collapsed).
            if (!_categoryRuntimeStates.ContainsKey(category))
            {
                return null;
            }

            return _categoryRuntimeStates[category];
        }

        public void SetCategoryIsExpanded(string category, bool isExpanded)
        {
            _categoryRuntimeStates[category] = isExpanded;
        }
        #endregion
    }
}
