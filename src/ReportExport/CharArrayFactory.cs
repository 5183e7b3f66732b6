/*
 * Allocates a char array of the given length with every slot set to '\0'; a negative length
 * throws.
 */
namespace ReportExport
{
    internal sealed class CharArrayFactory
    {
        internal static char[] CreateArray(
            int length
        )
        {
            return new char[length];
        }
    }
}
