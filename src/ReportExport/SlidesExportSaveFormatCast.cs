/*
 * Unboxes an object to the Aspose.Slides Export SaveFormat enum; a null argument or an
 * incompatible boxed type throws.
 */
namespace ReportExport
{
    internal sealed class SlidesExportSaveFormatCast
    {
        internal static Aspose.Slides.Export.SaveFormat Convert(
            object value
        )
        {
            return (Aspose.Slides.Export.SaveFormat)value;
        }
    }
}
