/*
 * Uses "as" to get an Aspose.Words Comment, returning null for a null argument or any other node.
 */
namespace ReportExport
{
    internal sealed class CommentCast
    {
        internal static Aspose.Words.Comment As(
            object value
        )
        {
            return value as Aspose.Words.Comment;
        }
    }
}
