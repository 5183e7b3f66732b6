/*
 * Returns a double array's length as an unsigned native-size integer; a null array throws.
 */
namespace App.ChartReports
{
    sealed class DoubleArrayLengthReader
    {
        internal static nuint GetLength(double[] values) => (nuint)values.Length;
    }
}
