/*
 * Allocates a SeriesCellRanges array of the given length; a negative length throws, and every slot
 * starts at its default.
 */
namespace ReportExport
{
    internal sealed class AxisOptionArrayFactory
    {
        internal static SeriesCellRanges[] CreateArray(
            int length
        )
        {
            return new SeriesCellRanges[length];
        }
    }
}
