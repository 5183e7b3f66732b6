/*
 * Converts a bound double into that value minus Subtrahend, but never below Minimum, for one-way
 * WPF bindings; non-double input yields Minimum.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BuildMetadata
{
    internal class MinimumOffsetConverter : IValueConverter
    {
        public double Minimum { get; set; }

        public double Subtrahend { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With Minimum 50 and Subtrahend 20, an input of 60 gives 50 and an input of 100 gives
            // 80.
            return value is double
                ? Math.Max(Minimum, (double)value - Subtrahend)
                : Minimum;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
