/*
 * Unboxes an object to Aspose.Slides GraphicalObjectLock; a null argument or an incompatible boxed
 * type throws an exception.
 */
namespace ReportExport
{
    internal sealed class GraphicalLockCast
    {
        internal static Aspose.Slides.GraphicalObjectLock Convert(
            object value
        )
        {
            return (Aspose.Slides.GraphicalObjectLock)value;
        }
    }
}
