/*
 * Uses "as" to get a ReportImage, returning null for a null argument or any non-image object.
 */
namespace ReportExport
{
    internal sealed class ReportImageCast
    {
        internal static NormeRex.Data.Xml.ReportImage As(
            object value
        )
        {
            return value as NormeRex.Data.Xml.ReportImage;
        }
    }
}
