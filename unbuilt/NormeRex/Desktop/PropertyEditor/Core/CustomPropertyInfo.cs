/*
 * Presents one BoundPropertyBase as a reflection PropertyInfo declared on
 * GenericPropertyProviderObject, so code that enumerates properties by reflection can read and
 * write it. Reads and writes use no accessor methods: GetValue and SetValue look the property up
 * by name on the provider object and forward to it. Category and display name carry extra data
 * packed after a semicolon.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NormeRex.Desktop.PropertyEditor.CustomProperties;

namespace NormeRex.Desktop.PropertyEditor.Core
{
    internal class CustomPropertyInfo : PropertyInfo
    {
        private readonly Attribute[] _attributes;
        readonly string _name;

        public CustomPropertyInfo(BoundPropertyBase property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            BaseProperty = property;
            PropertyType = property.PropertyType;
            _name = property.Name;
            // Category is packed as "category;expanded" and display name as "name;order", so
            // category General, expanded true, name Width and order 3 give "General;True" and
            // "Width;3"; a reader must split on the semicolon.
            _attributes = new Attribute[]
            {
                new CategoryAttribute($"{property.Category};{property.IsCategoryExpanded}"),
                new BrowsableAttribute(true),
                new EditorBrowsableAttribute(EditorBrowsableState.Always),
                new DisplayNameAttribute($"{_name};{property.Order}"),
                new DescriptionAttribute(property.Description)
            };
        }

        public BoundPropertyBase BaseProperty { get; }

        public override object[] GetCustomAttributes(bool inherit)
        {
            return _attributes;
        }

        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return false;
        }

        /// <summary>
        /// Any target that is not a GenericPropertyProviderObject yields null; index, binder and
        /// culture are ignored.
        /// </summary>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            return (obj as GenericPropertyProviderObject)?.GetPropertyValue(Name);
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            (obj as GenericPropertyProviderObject)?.SetPropertyValue(Name, value);
        }

        /// <summary>
        /// Both entries are null, since no get or set method exists.
        /// </summary>
        public override MethodInfo[] GetAccessors(bool nonPublic)
        {
            return new[] { GetGetMethod(false), GetSetMethod(false) };
        }

        public override MethodInfo GetGetMethod(bool nonPublic) { return null; }

        public override MethodInfo GetSetMethod(bool nonPublic) { return null; }

        public override ParameterInfo[] GetIndexParameters() { return new ParameterInfo[0]; }

        public override string Name => _name;

        public override Type DeclaringType => typeof(GenericPropertyProviderObject);
        public override Type ReflectedType => typeof(GenericPropertyProviderObject);

        public override Type PropertyType { get; }
        public override PropertyAttributes Attributes => PropertyAttributes.HasDefault;
        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            // Filters the fixed attribute array by type; inherit has no effect.
            return GetCustomAttributes(inherit).Where(attributeType.IsInstanceOfType).ToArray();
        }
    }
}
