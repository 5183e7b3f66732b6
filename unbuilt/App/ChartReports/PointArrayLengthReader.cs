/*
 * Returns the length of an array of double pairs as an unsigned native-size integer.
 */
namespace App.ChartReports
{
    sealed class PointArrayLengthReader
    {
        internal static nuint GetLength(System.Tuple<double, double>[] points) => (nuint)points.Length;
    }
}
