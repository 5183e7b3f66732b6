/*
 * Sets the caller's nullable bool to null through ref, so HasValue becomes false.
 */
namespace ReportExport
{
    internal sealed class NullableBoolReset
    {
        internal static void Reset(
            ref bool? value
        )
        {
            value = default(bool?);
        }
    }
}
