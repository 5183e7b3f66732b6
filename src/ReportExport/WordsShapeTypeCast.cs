/*
 * Unboxes an object to the Aspose.Words Drawing ShapeType enum; a null argument or an incompatible
 * boxed type throws.
 */
namespace ReportExport
{
    internal sealed class WordsShapeTypeCast
    {
        internal static Aspose.Words.Drawing.ShapeType Convert(
            object value
        )
        {
            return (Aspose.Words.Drawing.ShapeType)value;
        }
    }
}
