/*
 * Supplies one-way WPF binding converters: a bool picks one of two configured Visibility values, a
 * Color becomes a new SolidColorBrush, and a bool is negated with null read as false. Every
 * ConvertBack throws NotSupportedException, so these suit OneWay bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;

using NormeRex.Data;

namespace Charting
{
    internal class VisibilityConverter : System.Windows.Data.IValueConverter
    {

        /// <summary>
        /// Both properties start as Visibility.Visible, the enum's zero value, so an unconfigured
        /// converter shows the element for either input.
        /// </summary>
        public System.Windows.Visibility VisibilityForTrue { get; set; }
        public System.Windows.Visibility VisibilityForFalse { get; set; }

        public VisibilityConverter()
            : base()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes value directly, so a null or non-bool source throws instead of falling back
            // to VisibilityForFalse.
            return ((bool)value) ? VisibilityForTrue : VisibilityForFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class ColorToBrushConverter : System.Windows.Data.IValueConverter
    {
        public ColorToBrushConverter()
            : base()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Requires a boxed Color; each conversion creates a new brush.
            return new SolidColorBrush((Color)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

namespace NormeRex.Desktop.AnalysisControls.Converters
{
    public class BooleanOppositeConverter : System.Windows.Data.IValueConverter
    {
        public BooleanOppositeConverter()
            : base()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null counts as false and so yields true; any other non-bool value throws on the
            // cast.
            return value == null || !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
