/*
 * Unboxes an object to the Aspose.Cells SaveFormat enum; a null argument or an incompatible box
 * throws.
 */
namespace ReportExport
{
    internal sealed class CellsSaveFormatCast
    {
        internal static Aspose.Cells.SaveFormat Convert(
            object value
        )
        {
            return (Aspose.Cells.SaveFormat)value;
        }
    }
}
