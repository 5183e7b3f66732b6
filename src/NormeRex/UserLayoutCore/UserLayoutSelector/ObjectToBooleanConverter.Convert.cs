using System;
using System.Globalization;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// The converter's Convert: true if the object is
    /// not null, false otherwise.
    /// </summary>
    public sealed partial class ObjectToBooleanConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }
    }
}
