/*
 * Holds one static object array that is shared process-wide and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class ObjectArrayHolder
    {
        internal static object[] Objects;
    }
}
