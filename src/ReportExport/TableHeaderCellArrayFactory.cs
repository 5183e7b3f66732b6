/*
 * Allocates a TableHeaderCell array of the given length with every slot null; a negative length
 * throws.
 */
namespace ReportExport
{
    internal sealed class TableHeaderCellArrayFactory
    {
        internal static NormeRex.Data.Xml.TableHeaderCell[] CreateArray(
            int length
        )
        {
            return new NormeRex.Data.Xml.TableHeaderCell[length];
        }
    }
}
