/*
 * Casts an object to ReportHyperlink; a null argument returns null, and an object of another type
 * throws InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class HyperlinkCast
    {
        internal static NormeRex.Data.Xml.ReportHyperlink Convert(
            object value
        )
        {
            return (NormeRex.Data.Xml.ReportHyperlink)value;
        }
    }
}
