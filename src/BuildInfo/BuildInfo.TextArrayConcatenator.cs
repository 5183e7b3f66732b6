/*
 * Joins an array of text fragments into one string, in order.
 */
namespace BuildInfo
{
    internal sealed class TextArrayConcatenator
    {
        internal static string ConcatenateAll(string[] parts)
        {
            return string.Concat(parts);
        }
    }
}
