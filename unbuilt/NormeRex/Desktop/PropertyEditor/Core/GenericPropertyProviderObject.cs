/*
 * Exposes a fixed set of BoundPropertyBase objects to a property grid both as component-model
 * descriptors and as reflection PropertyInfo objects, all built once in the constructor. Both
 * kinds of wrapper route value reads and writes back here by property name, and from here to the
 * matching bound property. It also keeps per-category expanded states set at run time.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NormeRex.Desktop.PropertyEditor.CustomProperties;
using Syncfusion.Windows.PropertyGrid;

namespace NormeRex.Desktop.PropertyEditor.Core
{
    internal class GenericPropertyProviderObject : CustomTypeDescriptor, ICustomPropertyProvider
    {

        private readonly List<BoundPropertyBase> _properties;
        private readonly PropertyDescriptorCollection _propertyDescriptorCollection;
        private readonly System.Reflection.PropertyInfo[] _propertyInfoCollection;
        private readonly Dictionary<string, bool> _categotyRuntimeStates = new Dictionary<string, bool>();
        /// <summary>
        /// The input is copied, so later changes to the source sequence are not seen; descriptors
        /// and infos are built from this copy in the same order.
        /// </summary>
        public GenericPropertyProviderObject(IEnumerable<BoundPropertyBase> properties)
        {
            _properties = new List<BoundPropertyBase>(properties);
            _propertyDescriptorCollection =
                new PropertyDescriptorCollection(
                    _properties.Select(p => (PropertyDescriptor)new PropertyDescriptorImpl(p)).ToArray());
            _propertyInfoCollection = _properties.Select(p => (System.Reflection.PropertyInfo)new CustomPropertyInfo(p)).ToArray();
        }

        internal IEnumerable<BoundPropertyBase> BoundProperties => _properties;

        /// <summary>
        /// Returns null for any PropertyInfo that is not a CustomPropertyInfo.
        /// </summary>
        internal BoundPropertyBase GetMatchingProperty(System.Reflection.PropertyInfo propertyInfo)
        {
            return (propertyInfo as CustomPropertyInfo)?.BaseProperty;
        }

        /// <summary>
        /// With duplicate names the first match wins; an unknown name gives null here and makes
        /// SetPropertyValue do nothing.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return _properties.FirstOrDefault(p => p.Name == propertyName)?.GetValue();
        }

        public void SetPropertyValue(string propertyName, object value)
        {
            _properties.FirstOrDefault(p => p.Name == propertyName)?.SetValue(value);
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return _propertyDescriptorCollection;
        }

        public System.Reflection.PropertyInfo[] GetCustomProperties()
        {
            return _propertyInfoCollection;
        }

        /// <summary>
        /// Null marks a category whose state was never set, as distinct from one set to false.
        /// </summary>
        public bool? GetCategoryIsExpanded(string category)
        {
            if (!_categotyRuntimeStates.ContainsKey(category)) return null;
            return _categotyRuntimeStates[category];
        }

        public void SetCategoryIsExpanded(string category, bool isExpanded)
        {
            _categotyRuntimeStates[category] = isExpanded;
        }
    }
}
