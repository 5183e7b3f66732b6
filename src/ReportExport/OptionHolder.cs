/*
 * Holds one static ElementRendererFactory that is shared process-wide and stays null until it is
 * assigned.
 */
namespace ReportExport
{
    internal sealed class OptionHolder
    {
        internal static ElementRendererFactory Option;
    }
}
