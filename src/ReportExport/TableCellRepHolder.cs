/*
 * Holds one static TableCellRep that is shared by all callers and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class TableCellRepHolder
    {
        internal static NormeRex.Data.Xml.TableCellRep Cell;
    }
}
