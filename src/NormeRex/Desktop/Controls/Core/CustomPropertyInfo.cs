/*
 * Presents a bound property to reflection-based consumers as a PropertyInfo declared on
 * GenericPropertyProviderObject. Reads and writes do not use accessor methods, which are null.
 * They go to the provider object and look up the bound property by name. Extra display data is
 * packed into ';'-separated attribute strings.
 */
using NormeRex.Desktop.Controls.CustomProperties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace NormeRex.Desktop.Controls.Core
{
    internal class CustomPropertyInfo : PropertyInfo, ICustomProperty
    {
        #region .ctor

        public CustomPropertyInfo(BoundPropertyBase property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            BaseProperty = property;
            PropertyType = property.PropertyType;
            _name = property.Name;
            // The category text is "Category;IsExpanded", such as "Layout;True", and the display
            // name is "Name;Order;DisplayNameStyle". Whatever reads these attributes has to split
            // them on ';'.
            _attributes = new Attribute[]
            {
                new CategoryAttribute(string.Format("{0};{1}", property.Category, property.IsCategoryExpanded)),
                new BrowsableAttribute(true),
                new EditorBrowsableAttribute(EditorBrowsableState.Always),
                new DisplayNameAttribute($"{_name};{property.Order};{property.DisplayNameStyle}"),
                new DescriptionAttribute(property.Description)
            };
        }
        #endregion
        #region public properties

        public BoundPropertyBase BaseProperty { get; }

        public string PropertyTypeDescription => BaseProperty.PropertyTypeDescription;
        #endregion

        #region private fields

        private readonly Attribute[] _attributes;
        private readonly string _name;
        #endregion

        #region public overrides

        public override object[] GetCustomAttributes(bool inherit)
        {
            return _attributes;
        }

        /// <summary>
        /// Returns false for every attribute type, independent of the attributes returned by
        /// GetCustomAttributes.
        /// </summary>
        public override bool IsDefined(Type attributeType, bool inherit)
        {
            return false;
        }

        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            // Any object that is not a provider gives null. A provider returns the value of the
            // first bound property with this name.
            return !(obj is GenericPropertyProviderObject node) ? null : node.GetPropertyValue(Name);
        }

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            // Assignments to any other kind of object are silently ignored.
            if (!(obj is GenericPropertyProviderObject node))
            {
                return;
            }

            node.SetPropertyValue(Name, value);
        }

        public override MethodInfo[] GetAccessors(bool nonPublic)
        {
            // Both accessors are null, so this returns an array of two nulls.
            return new[] { GetGetMethod(false), GetSetMethod(false) };
        }

        public override MethodInfo GetGetMethod(bool nonPublic) => null;
        public override MethodInfo GetSetMethod(bool nonPublic) => null;
        public override ParameterInfo[] GetIndexParameters() => new ParameterInfo[0];
        public override string Name => _name;
        public override Type DeclaringType => typeof(GenericPropertyProviderObject);
        public override Type ReflectedType => typeof(GenericPropertyProviderObject);
        public override Type PropertyType { get; }
        public override PropertyAttributes Attributes => PropertyAttributes.HasDefault;
        public override bool CanRead => true;
        public override bool CanWrite => true;
        #endregion

        #region custom method overrides

        public override object[] GetCustomAttributes(Type attributeType, bool inherit)
        {
            // IsInstanceOfType makes subclasses of the requested attribute type match too. The
            // inherit flag has no effect.
            return GetCustomAttributes(inherit).Where(attributeType.IsInstanceOfType).ToArray();
        }

        #endregion

    }
}
