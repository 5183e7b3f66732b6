/*
 * Shows a resource reference as text: its Text when present, otherwise its Link; any other value
 * gives null, and reverse conversion throws.
 */
using NormeRex.Data.Xml;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Common.Desktop.Converters
{
    public class ResourceReferenceToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ResourceReferencesReference reference)
            {
                // Both null and empty Text fall back to Link, which may itself be null.
                if (string.IsNullOrEmpty(reference.Text))
                {
                    return reference.Link;
                }
                return reference.Text;
            }
            return default(string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
