/*
 * Allocates a LinkActionBase array of the given length with all slots null; a negative length
 * throws, so callers must pass zero or more.
 */
namespace ReportExport
{
    internal sealed class LinkActionArrayFactory
    {
        internal static NormeRex.ReportXmlConversion.LinkActionBase[] CreateArray(
            int length
        )
        {
            return new NormeRex.ReportXmlConversion.LinkActionBase[
                length
            ];
        }
    }
}
