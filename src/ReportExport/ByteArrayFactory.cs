/*
 * Allocates a zero-filled byte array of the given length; a negative length throws.
 */
namespace ReportExport
{
    internal sealed class ByteArrayFactory
    {
        internal static byte[] CreateArray(
            int length
        )
        {
            return new byte[length];
        }
    }
}
