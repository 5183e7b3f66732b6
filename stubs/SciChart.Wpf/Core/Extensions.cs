// Stand-in for SciChart's core extensions (SciChart.Core.Extensions, not served): a comparable axis value as a double.
namespace SciChart.Core.Extensions
{
    using System;
    using System.Globalization;

    public static class ComparableExtensions
    {
        public static double ToDouble(this IComparable comparable)
        {
            return Convert.ToDouble(comparable, CultureInfo.InvariantCulture);
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEachDo<T>(this System.Collections.Generic.IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }

    public static class ObjectExtensions
    {
        /// <summary>The value as T ("as"): null when it is not a T.</summary>
        public static T As<T>(this object value)
            where T : class
        {
            return value as T;
        }
    }
}
