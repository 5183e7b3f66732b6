/*
 * Joins four strings with +, which treats any null as empty, so "a", null, "c" and "d" give "acd".
 */
namespace ReportExport
{
    internal sealed class StringConcat4
    {
        internal static string Concat(
            string first,
            string second,
            string third,
            string fourth
        )
        {
            return first + second + third + fourth;
        }
    }
}
