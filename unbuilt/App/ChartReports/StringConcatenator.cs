/*
 * Joins two strings with the plus operator, so a null on either side acts as empty.
 */
namespace App.ChartReports
{
    sealed class StringConcatenator
    {
        internal static string Concat(string first, string second) => first + second;
    }
}
