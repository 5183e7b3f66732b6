/*
 * Reflection helpers for enums. GetDescription maps a value to its DescriptionAttribute text,
 * falling back to the name. Both GetValues overloads first reject non-enum types, then read the
 * enum's literal fields.
 */
namespace NormeRex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public static class EnumHelper
    {
        public static string GetDescription(Enum @enum)
        {
            // A combined flags value or an undefined number matches no single member name, so
            // nothing is found and the ToString text is returned.
            MemberInfo[] memInfo = @enum.GetType().GetMember(@enum.ToString());

            if (memInfo.Length > 0)
            {
                var attributes = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attributes.Length > 0)
                {
                    return ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
                }
            }

            return @enum.ToString();
        }

        public static T[] GetValues<T>() where T : Enum
        {
            var enumType = typeof(T);

            return
                GetValuesInternal(enumType)
                .Cast<T>()
                .ToArray();
        }

        public static object[] GetValues(Type enumType)
        {
            return
                GetValuesInternal(enumType)
                .ToArray();
        }

        private static IEnumerable<object> GetValuesInternal(Type enumType)
        {
            GuardType(enumType);

            // Enum constants are static fields, so the argument to GetValue is ignored; the boxed
            // values keep the enum type, which lets the generic overload cast them to T.
            return
                GetFields(enumType)
                .Select(x => x.GetValue(enumType));
        }

        private static IEnumerable<FieldInfo> GetFields(Type enumType)
        {
            // IsLiteral keeps the constant members and drops the instance field holding the
            // underlying value.
            return
                enumType.GetFields()
                .Where(x => x.IsLiteral);
        }

        private static void GuardType(Type enumType)
        {
            if (enumType.IsEnum == false)
            {
                throw new ArgumentException($"Type '{enumType.Name}' is not an enum.");
            }
        }
    }
}
