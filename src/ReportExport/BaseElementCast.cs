/*
 * Tries to view an object as BaseReportElementWithId; it returns null for a null argument or a
 * mismatched type and does not throw.
 */
namespace ReportExport
{
    internal sealed class BaseElementCast
    {
        internal static NormeRex.Data.Xml.BaseReportElementWithId As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.BaseReportElementWithId;
        }
    }
}
