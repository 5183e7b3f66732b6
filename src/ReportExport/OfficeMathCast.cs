/*
 * Casts an object to an Aspose.Words OfficeMath node; null stays null and a mismatched type
 * throws.
 */
namespace ReportExport
{
    internal sealed class OfficeMathCast
    {
        internal static Aspose.Words.Math.OfficeMath Convert(
            object value
        )
        {
            return (Aspose.Words.Math.OfficeMath)value;
        }
    }
}
