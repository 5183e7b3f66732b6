/*
 * Allocates a nullable-double array of the given length whose slots all start as null.
 */
namespace ReportExport
{
    internal sealed class NullableDoubleArrayFactory
    {
        internal static double?[] CreateArray(
            int length
        )
        {
            return new double?[length];
        }
    }
}
