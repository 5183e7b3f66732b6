namespace BuildInfo
{
    internal sealed class StringArrayFactory
    {
        internal static string[] CreateArray(int length) => new string[length];
    }
}
