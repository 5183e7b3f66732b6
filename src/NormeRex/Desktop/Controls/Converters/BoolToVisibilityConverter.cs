using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Controls.Converters;

/// <summary>
/// Shows an element when the bound value is true and collapses it otherwise (<see cref="Invert"/> turns it round).
/// Used as a markup extension: <c>{converters:BoolToVisibilityConverter}</c>.
/// </summary>
public class BoolToVisibilityConverter : MarkupExtension, IValueConverter
{
    public bool Invert { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => (value is true) != Invert ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => (value is Visibility.Visible) != Invert;
}
