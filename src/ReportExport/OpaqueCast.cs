/*
 * Uses "as" to get an ElementMacro, returning null when the object is null or of another type.
 */
namespace ReportExport
{
    internal sealed class OpaqueCast
    {
        internal static ElementMacro As(
            object value
        )
        {
            return value as ElementMacro;
        }
    }
}
