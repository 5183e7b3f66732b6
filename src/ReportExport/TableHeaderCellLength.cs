/*
 * Returns a TableHeaderCell array's length as nuint; a null array throws, and the conversion is
 * exact.
 */
namespace ReportExport
{
    internal sealed class TableHeaderCellLength
    {
        internal static nuint Length(
            NormeRex.Data.Xml.TableHeaderCell[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
