/*
 * Turns an enum value into display text for a one-way binding: Convert hands any Enum to
 * GetEnumDescription, which returns the field's DescriptionAttribute text or else the member name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Common.Desktop.Converters
{
    public class EnumToDescriptionConverter : IValueConverter
    {
        private string GetEnumDescription(Enum enumObj)
        {
            // An undefined number such as 7, or a flags mix printed as "A, B", has no matching
            // field and falls back to that text.
            var fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            if (fieldInfo == null)
            {
                return enumObj.ToString();
            }

            var attribArray = fieldInfo.GetCustomAttributes(false);

            if (attribArray.Length == 0)
            {
                return enumObj.ToString();
            }

            // Only the first attribute is checked; any other attribute type yields the name.
            var attrib = attribArray[0] as DescriptionAttribute;
            return attrib?.Description ?? enumObj.ToString();
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var myEnum = value as Enum;
            if (myEnum == null)
                return null;

            return GetEnumDescription(myEnum);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
