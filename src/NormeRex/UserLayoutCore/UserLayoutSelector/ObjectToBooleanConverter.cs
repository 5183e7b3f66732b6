using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.UserLayoutCore.UserLayoutSelector
{
    /// <summary>
    /// This converter converts any object into a boolean value; true if the object
    /// is _not_ null, false otherwise.
    /// </summary>
    public sealed partial class ObjectToBooleanConverter : IValueConverter
    {

        /// <summary>
        /// Not Implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
