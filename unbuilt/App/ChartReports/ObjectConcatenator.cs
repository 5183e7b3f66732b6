/*
 * Joins the string forms of two objects, with a null argument counted as an empty string.
 */
namespace App.ChartReports
{
    sealed class ObjectConcatenator
    {
        internal static string Concat(object first, object second) => string.Concat(first, second);
    }
}
