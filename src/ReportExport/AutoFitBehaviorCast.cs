/*
 * Unboxes an object to the Aspose.Words AutoFitBehavior enum; a null argument or an incompatible
 * boxed type throws.
 */
namespace ReportExport
{
    internal sealed class AutoFitBehaviorCast
    {
        internal static Aspose.Words.Tables.AutoFitBehavior Convert(
            object value
        )
        {
            return (Aspose.Words.Tables.AutoFitBehavior)value;
        }
    }
}
