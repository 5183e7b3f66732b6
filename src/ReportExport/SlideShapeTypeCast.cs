/*
 * Unboxes an object to the Aspose.Slides ShapeType enum; a null argument or an incompatible box
 * throws.
 */
namespace ReportExport
{
    internal sealed class SlideShapeTypeCast
    {
        internal static Aspose.Slides.ShapeType Convert(
            object value
        )
        {
            return (Aspose.Slides.ShapeType)value;
        }
    }
}
