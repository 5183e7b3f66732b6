/*
 * Uses "as" to get a NamedMacro, returning null for a null argument or an unrelated type.
 */
namespace ReportExport
{
    internal sealed class NestedNodeCast
    {
        internal static NamedMacro As(
            object value
        )
        {
            return value as NamedMacro;
        }
    }
}
