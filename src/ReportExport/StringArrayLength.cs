/*
 * Returns a string array's length as nuint; a null array throws a NullReferenceException.
 */
namespace ReportExport
{
    internal sealed class StringArrayLength
    {
        internal static nuint Length(
            string[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
