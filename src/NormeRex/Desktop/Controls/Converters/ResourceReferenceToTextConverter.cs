/*
 * Shows a resource reference as its Text, falling back to its Link when Text is null or empty; a
 * value of any other type yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Controls.Converters
{
    public class ResourceReferenceToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceReferencesReference = value as ResourceReferencesReference;

            // E.g. a reference with Text null returns its Link, even when that Link is itself
            // null.
            return !string.IsNullOrEmpty(resourceReferencesReference?.Text)
                ? resourceReferencesReference?.Text
                : resourceReferencesReference?.Link;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
