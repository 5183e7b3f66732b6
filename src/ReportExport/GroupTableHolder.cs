/*
 * Holds one static GroupTable that is shared process-wide and stays null until some code assigns
 * it.
 */
namespace ReportExport
{
    internal sealed class GroupTableHolder
    {
        internal static NormeRex.Data.Xml.GroupTable Group;
    }
}
