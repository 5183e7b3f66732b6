/*
 * Uses "as" to get a ReportHeader, so a null argument or another element type gives null instead
 * of an exception.
 */
namespace ReportExport
{
    internal sealed class ReportHeaderCast
    {
        internal static NormeRex.Data.Xml.ReportHeader As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ReportHeader;
        }
    }
}
