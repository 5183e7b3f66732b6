using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Controls.Converters;

/// <summary>True when the bound value is neither null nor an empty text.</summary>
public class NotNullOrEmptyConverter : MarkupExtension, IValueConverter
{
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is string text ? !string.IsNullOrEmpty(text) : value != null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
