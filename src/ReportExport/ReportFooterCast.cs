/*
 * Uses "as" to get a ReportFooter, so a null argument or another element type gives null instead
 * of an exception.
 */
namespace ReportExport
{
    internal sealed class ReportFooterCast
    {
        internal static NormeRex.Data.Xml.ReportFooter As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ReportFooter;
        }
    }
}
