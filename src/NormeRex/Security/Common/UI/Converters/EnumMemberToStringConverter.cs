/*
 * Shows an enum value in a binding as the text of the Description attribute on its member, or as
 * the member name when there is none.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows;

namespace NormeRex.Security.Common.UI.Converters
{
    /// <summary>
    /// This value converter will return the 'Description' value of Enums.
    /// </summary>
    public class EnumMemberToStringConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // The lookup needs value.ToString() to match a declared member's field name, since
            // that string is used to find the field whose attributes are read.
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);
            // For example, a member Red without a Description is shown as "Red", while one marked
            // Description("Dark red") is shown as that text.
            if (attributes.Length == 0)
            {
                return value.ToString();
            }
            else
            {
                return attributes[0].Description;
            }
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
