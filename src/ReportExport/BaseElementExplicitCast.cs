/*
 * Casts an object to BaseReportElementWithId; null passes through as null, but a mismatched type
 * throws InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class BaseElementExplicitCast
    {
        internal static NormeRex.Data.Xml.BaseReportElementWithId Convert(
            object value
        )
        {
            return (NormeRex.Data.Xml.BaseReportElementWithId)value;
        }
    }
}
