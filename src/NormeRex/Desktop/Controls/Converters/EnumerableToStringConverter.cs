using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Controls.Converters;

/// <summary>
/// Joins the items of a sequence into one text, each item by its ToString, separated by <see cref="Delimiter"/>.
/// Used as a markup extension: <c>{converters:EnumerableToStringConverter Delimiter='\n'}</c>.
/// </summary>
public class EnumerableToStringConverter : MarkupExtension, IValueConverter
{
    /// <summary>The text put between two items; the XAML escape <c>\n</c> stands for a line break.</summary>
    public string Delimiter { get; set; } = Environment.NewLine;

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not IEnumerable items || value is string)
        {
            return value?.ToString() ?? string.Empty;
        }

        var delimiter = (Delimiter ?? string.Empty).Replace("\\n", "\n");
        return string.Join(delimiter, items.Cast<object>().Select(item => item?.ToString()));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
