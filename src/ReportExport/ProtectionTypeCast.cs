/*
 * Unboxes an object to the Aspose.Cells ProtectionType enum; a null argument or an incompatible
 * boxed type throws an exception.
 */
namespace ReportExport
{
    internal sealed class ProtectionTypeCast
    {
        internal static Aspose.Cells.ProtectionType Convert(
            object value
        )
        {
            return (Aspose.Cells.ProtectionType)value;
        }
    }
}
