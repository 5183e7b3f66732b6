/*
 * Uses "as" to get a ReportComment, so a null argument or another element type gives null instead
 * of an exception.
 */
namespace ReportExport
{
    internal sealed class ReportCommentCast
    {
        internal static NormeRex.Data.Xml.ReportComment As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ReportComment;
        }
    }
}
