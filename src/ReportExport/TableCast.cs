/*
 * Uses "as" to get an Aspose.Words Table, returning null for a null argument or a non-table node.
 */
namespace ReportExport
{
    internal sealed class TableCast
    {
        internal static Aspose.Words.Tables.Table As(
            object value
        )
        {
            return value as Aspose.Words.Tables.Table;
        }
    }
}
