/*
 * Casts an object to an Aspose.Words Run; null stays null and a non-run throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class RunCast
    {
        internal static Aspose.Words.Run Convert(
            object value
        )
        {
            return (Aspose.Words.Run)value;
        }
    }
}
