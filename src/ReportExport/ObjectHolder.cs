/*
 * Holds one static object reference that is shared by all callers and starts as null.
 */
namespace ReportExport
{
    internal sealed class ObjectHolder
    {
        internal static object Value;
    }
}
