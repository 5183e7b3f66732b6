/*
 * Casts an object to an Aspose.Words Paragraph; null stays null and a non-paragraph throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class ParagraphCast
    {
        internal static Aspose.Words.Paragraph Convert(
            object value
        )
        {
            return (Aspose.Words.Paragraph)value;
        }
    }
}
