/*
 * Unboxes an object to the Aspose.Words SaveFormat enum; a null argument or an incompatible box
 * throws.
 */
namespace ReportExport
{
    internal sealed class WordsSaveFormatCast
    {
        internal static Aspose.Words.SaveFormat Convert(
            object value
        )
        {
            return (Aspose.Words.SaveFormat)value;
        }
    }
}
