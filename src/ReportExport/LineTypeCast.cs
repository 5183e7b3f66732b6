/*
 * Unboxes an object to the Aspose.Cells Drawing LineType enum; a null argument or an incompatible
 * boxed type throws.
 */
namespace ReportExport
{
    internal sealed class LineTypeCast
    {
        internal static Aspose.Cells.Drawing.LineType Convert(
            object value
        )
        {
            return (Aspose.Cells.Drawing.LineType)value;
        }
    }
}
