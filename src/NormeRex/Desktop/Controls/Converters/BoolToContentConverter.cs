using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace NormeRex.Desktop.Controls.Converters;

/// <summary>
/// Gives <see cref="TrueContent"/> for a true value and <see cref="FalseContent"/> otherwise; with <see cref="Invert"/>
/// the value is turned round first. The defaults put the negating word in a sentence, as the Validator's
/// "The file is {not} valid" does with <c>{converters:BoolToContentConverter Invert='true'}</c> on its IsValid.
/// </summary>
public class BoolToContentConverter : MarkupExtension, IValueConverter
{
    public object TrueContent { get; set; } = "not";

    public object FalseContent { get; set; } = string.Empty;

    public bool Invert { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => (value is true) != Invert ? TrueContent : FalseContent;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => Binding.DoNothing;
}
