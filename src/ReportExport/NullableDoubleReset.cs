/*
 * Sets the caller's nullable double to null through ref, so HasValue becomes false.
 */
namespace ReportExport
{
    internal sealed class NullableDoubleReset
    {
        internal static void Reset(
            ref double? value
        )
        {
            value = default(double?);
        }
    }
}
