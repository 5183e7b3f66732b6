/*
 * Returns a TableCellRep array's length as nuint; a null array throws, and the conversion is
 * exact.
 */
namespace ReportExport
{
    internal sealed class TableCellRepLength
    {
        internal static nuint Length(
            NormeRex.Data.Xml.TableCellRep[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
