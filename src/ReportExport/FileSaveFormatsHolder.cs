/*
 * Holds one static FileSaveFormat array that is shared by all callers and stays null until it is
 * assigned.
 */
namespace ReportExport
{
    internal sealed class FileSaveFormatsHolder
    {
        internal static NormeRex.ReportXmlConversion.FileSaveFormat[] Formats;
    }
}
