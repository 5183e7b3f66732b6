/*
 * Reads the Description attribute off an enum value through reflection, so any enum, such as
 * ValidationErrorCode, can be shown as readable text.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace NormeRex.DataCertification.Validator.Helpers
{
    public static class EnumHelper
    {
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // GetName is null for a number with no matching member, such as
            // (ValidationErrorCode)99, and a member without the attribute also ends at null; a
            // null value throws at GetType.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (descriptionAttribute != null)
                    {
                        return descriptionAttribute.Description;
                    }
                }
            }
            return null;
        }
    }
}
