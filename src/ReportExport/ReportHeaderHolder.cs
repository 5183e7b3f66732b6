/*
 * Holds one static ReportHeader that is shared process-wide and stays null until it is assigned.
 */
namespace ReportExport
{
    internal sealed class ReportHeaderHolder
    {
        internal static NormeRex.Data.Xml.ReportHeader Header;
    }
}
