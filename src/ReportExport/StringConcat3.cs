/*
 * Joins three strings with +, which treats null as empty, so "a", null and "c" give "ac".
 */
namespace ReportExport
{
    internal sealed class StringConcat3
    {
        internal static string Concat(
            string first,
            string second,
            string third
        )
        {
            return first + second + third;
        }
    }
}
