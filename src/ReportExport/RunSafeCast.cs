/*
 * Uses "as" to get an Aspose.Words Run, returning null instead of throwing on a mismatch.
 */
namespace ReportExport
{
    internal sealed class RunSafeCast
    {
        internal static Aspose.Words.Run As(
            object value
        )
        {
            return value as Aspose.Words.Run;
        }
    }
}
