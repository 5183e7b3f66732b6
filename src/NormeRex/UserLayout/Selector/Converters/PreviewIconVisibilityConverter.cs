using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NormeRex.UserLayout.Selector.Converters
{
    /// <summary>
    /// This converter converts the value of the UserLayoutSelector.PreviewImages property.
    /// If there is at least one image in the set of image, the preview icon will be
    /// displayed (with the appropriate tooltip); otherwise, it will be hidden.
    /// </summary>
    public sealed partial class PreviewIconVisibilityConverter : IValueConverter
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
