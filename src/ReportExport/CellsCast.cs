/*
 * Uses "as" to get NormeRex Cells, so a mismatch or a null argument gives null instead of an
 * exception.
 */
namespace ReportExport
{
    internal sealed class CellsCast
    {
        internal static NormeRex.Data.Xml.Cells As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.Cells;
        }
    }
}
