/*
 * Turns a UserLevel into display text for a one-way WPF binding. The two administrator levels get
 * spaced names, other levels fall back to their enum text, and any non-UserLevel value is simply
 * formatted as a string. ConvertBack throws, so a binding using this converter must not write back
 * to its source.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Common.UI.Converters
{
    public class UserLevelToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UserLevel enumValue;
            if (value is UserLevel)
            {
                enumValue = (UserLevel)value;
            }
            else
            {
                // Anything that is not a UserLevel is shown as-is; string.Format turns a null
                // value into an empty string instead of throwing.
                return string.Format("{0}", value);
            }

            string description;
            switch (enumValue)
            {
                case UserLevel.SystemAdministrator:
                    description = "System Administrator";
                    break;
                case UserLevel.UserAdministrator:
                    description = "User Administrator";
                    break;
                default:
                    // Any other level shows its enum member name, or its number if the value
                    // matches no named member.
                    description = string.Format("{0}", enumValue);
                    break;
            }

            return description;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
