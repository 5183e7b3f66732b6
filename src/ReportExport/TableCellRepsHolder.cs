/*
 * Holds one static TableCellRep array that is shared process-wide and starts as null.
 */
namespace ReportExport
{
    internal sealed class TableCellRepsHolder
    {
        internal static NormeRex.Data.Xml.TableCellRep[] Cells;
    }
}
