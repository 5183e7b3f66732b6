/*
 * Uses "as" to get an ExcelPageBreak, so a null argument or a mismatched type yields null with no
 * exception.
 */
namespace ReportExport
{
    internal sealed class ExcelPageBreakCast
    {
        internal static NormeRex.Data.Xml.ExcelPageBreak As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ExcelPageBreak;
        }
    }
}
