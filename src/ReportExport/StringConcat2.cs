/*
 * Joins two strings with +, which treats null as empty, so "a" plus null gives "a".
 */
namespace ReportExport
{
    internal sealed class StringConcat2
    {
        internal static string Concat(
            string first,
            string second
        )
        {
            return first + second;
        }
    }
}
