/*
 * Returns the CellArea array's length as nuint; a null array throws, and the cast is exact because
 * lengths are never negative.
 */
namespace ReportExport
{
    internal sealed class CellAreaLength
    {
        internal static nuint Length(
            Aspose.Cells.CellArea[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
