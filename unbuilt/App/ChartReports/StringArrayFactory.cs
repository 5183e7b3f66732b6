/*
 * Creates a string array of the given length, with every element starting as null.
 */
namespace App.ChartReports
{
    sealed class StringArrayFactory
    {
        internal static string[] CreateStrings(int length) => new string [length];
    }
}
