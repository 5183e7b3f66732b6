/*
 * Returns a ReportChartAxis array's length as nuint; a null array throws, and the conversion is
 * exact.
 */
namespace ReportExport
{
    internal sealed class ReportChartAxisLength
    {
        internal static nuint Length(
            NormeRex.Data.Xml.ReportChartAxis[] values
        )
        {
            return (nuint)values.Length;
        }
    }
}
