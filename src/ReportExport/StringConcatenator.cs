/*
 * Joins all strings with string.Concat, which treats null elements as empty and throws on a null
 * array.
 */
namespace ReportExport
{
    internal sealed class StringConcatenator
    {
        internal static string Concat(
            string[] values
        )
        {
            return string.Concat(values);
        }
    }
}
