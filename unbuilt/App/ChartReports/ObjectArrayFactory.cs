/*
 * Creates an object array of the given length; a negative length throws and zero gives empty.
 */
namespace App.ChartReports
{
    sealed class ObjectArrayFactory
    {
        internal static object[] CreateObjects(int length) => new object [length];
    }
}
