/*
 * Sets the caller's nullable ShapeIconType to null through ref, so HasValue becomes false and no
 * icon value remains.
 */
namespace ReportExport
{
    internal sealed class ShapeIconNullableReset
    {
        internal static void Reset(
            ref NormeRex.Data.Xml.ShapeIconType? value
        )
        {
            value = default(NormeRex.Data.Xml.ShapeIconType?);
        }
    }
}
