/*
 * Returns the text of an enum value's DescriptionAttribute, found by reflecting on the field named
 * by the value, or the value's own name when that field has no such attribute.
 */
using System;
using System.Linq;

namespace NormeRex.Desktop.Tools;

public static class EnumExtensions
{
    public static string GetEnumDescription(this Enum enumValue)
    {
        var attributes =
            enumValue
            .GetType()
            .GetField(enumValue.ToString())
            .GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

        if (!attributes.Any())
        {
            return enumValue.ToString();
        }

        return ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description;
    }
}
