/*
 * Allocates a CellBorderState array of the given length; a negative length throws, and slots start
 * at their default.
 */
namespace ReportExport
{
    internal sealed class EntryArrayFactory
    {
        internal static CellBorderState[] CreateArray(
            int length
        )
        {
            return new CellBorderState[length];
        }
    }
}
