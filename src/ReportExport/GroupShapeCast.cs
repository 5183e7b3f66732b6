/*
 * Uses "as" to get an Aspose.Slides IGroupShape, returning null when the object does not implement
 * it or is null.
 */
namespace ReportExport
{
    internal sealed class GroupShapeCast
    {
        internal static Aspose.Slides.IGroupShape As(
            object value
        )
        {
            return value as Aspose.Slides.IGroupShape;
        }
    }
}
