/*
 * Unboxes an object to the Aspose.Slides MarkerStyleType enum; a null argument or an incompatible
 * boxed type throws.
 */
namespace ReportExport
{
    internal sealed class MarkerStyleCast
    {
        internal static Aspose.Slides.Charts.MarkerStyleType Convert(
            object value
        )
        {
            return (Aspose.Slides.Charts.MarkerStyleType)value;
        }
    }
}
