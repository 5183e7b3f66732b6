/*
 * Uses "as" to get a ReportText, returning null for a null argument or any non-text object.
 */
namespace ReportExport
{
    internal sealed class ReportTextCast
    {
        internal static NormeRex.Data.Xml.ReportText As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ReportText;
        }
    }
}
