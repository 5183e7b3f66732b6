/*
 * Holds one static TableHeader that is shared process-wide and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class TableHeaderHolder
    {
        internal static NormeRex.Data.Xml.TableHeader Header;
    }
}
