/*
 * Returns an int array's length as nuint; a null array throws, and non-negative lengths convert
 * exactly.
 */
namespace ReportExport
{
    internal sealed class IntArrayLength
    {
        internal static nuint Length(
            int[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
