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
}
