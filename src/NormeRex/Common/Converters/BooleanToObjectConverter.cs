/*
 * Maps a boolean binding value to one of two configurable objects, one way only. Both objects stay
 * null until they are set.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace NormeRex.Common.Converters
{
    public class BooleanToObjectConverter : IValueConverter
    {
        object falseValue, trueValue;

        public object FalseValue
        {
            get { return falseValue; }
            set { falseValue = value; }
        }

        public object TrueValue
        {
            get { return trueValue; }
            set { trueValue = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value counts as false, so it yields FalseValue.
            return ((value as bool?) ?? false) ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
