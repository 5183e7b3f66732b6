/*
 * Casts an object to an Aspose.Words Section; null passes through and a non-section throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class SectionCast
    {
        internal static Aspose.Words.Section Convert(
            object value
        )
        {
            return (Aspose.Words.Section)value;
        }
    }
}
