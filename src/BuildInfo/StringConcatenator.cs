namespace BuildInfo
{
    internal sealed class StringConcatenator
    {
        internal static string Concatenate(string first, string second) => first + second;
    }
}
