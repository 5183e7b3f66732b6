namespace BuildInfo
{
    internal sealed class StringInequalityCheck
    {
        internal static bool NotEqual(string first, string second) => first != second;
    }
}
