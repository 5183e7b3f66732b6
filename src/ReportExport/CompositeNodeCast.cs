/*
 * Casts an object to an Aspose.Words CompositeNode; null stays null and a mismatched type throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class CompositeNodeCast
    {
        internal static Aspose.Words.CompositeNode Convert(
            object value
        )
        {
            return (Aspose.Words.CompositeNode)value;
        }
    }
}
