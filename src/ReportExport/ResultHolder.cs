/*
 * Holds one static ElementRenderer that is shared by all callers and starts as null.
 */
namespace ReportExport
{
    internal sealed class ResultHolder
    {
        internal static ElementRenderer Result;
    }
}
