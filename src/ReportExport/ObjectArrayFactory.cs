/*
 * Allocates an object array of the given length whose slots are all null; a negative length
 * throws.
 */
namespace ReportExport
{
    internal sealed class ObjectArrayFactory
    {
        internal static object[] CreateArray(
            int length
        )
        {
            return new object[length];
        }
    }
}
