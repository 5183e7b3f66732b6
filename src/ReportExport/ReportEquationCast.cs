/*
 * Casts an object to ReportEquation; null passes through, while any other type throws
 * InvalidCastException.
 */
namespace ReportExport
{
    internal sealed class ReportEquationCast
    {
        internal static NormeRex.Data.Xml.ReportEquation Convert(
            object value
        )
        {
            return (NormeRex.Data.Xml.ReportEquation)value;
        }
    }
}
