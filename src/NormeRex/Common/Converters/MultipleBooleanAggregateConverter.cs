/*
 * Combines several boolean binding values with AND or OR and returns one of two configurable
 * objects. Those objects default to boxed true and false, and any input that is not a bool counts
 * as false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace NormeRex.Common.Converters
{
    public class MultipleBooleanAggregateConverter : IMultiValueConverter
    {
        public enum Operation
        {
            And,
            Or
        }

        private Operation op;
        private object falseValue = false, trueValue = true;

        public Operation Op
        {
            get { return op; }
            set { op = value; }
        }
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

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-bool entries become false, so under And the values {true, null} yield
            // FalseValue.
            var args = values.Select(o => (o as bool?) ?? false);
            switch (Op)
            {
                case Operation.And:
                    // Aggregate is called without a seed, so an empty values array throws
                    // InvalidOperationException instead of returning a value.
                    return (args.Aggregate((left, right) => left & right)) ? TrueValue : FalseValue;
                case Operation.Or:
                    return (args.Aggregate((left, right) => left | right)) ? TrueValue : FalseValue;
                default:
                    return FalseValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
