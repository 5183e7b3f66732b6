/*
 * Casts an object to GroupTable; null passes through, while any non-GroupTable object throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class GroupTableCast
    {
        internal static NormeRex.Data.Xml.GroupTable Convert(
            object value
        )
        {
            return (NormeRex.Data.Xml.GroupTable)value;
        }
    }
}
