namespace BuildInfo
{
    internal sealed class StringJoiner
    {
        /// <summary>The pieces joined with no separator.</summary>
        internal static string Join(string[] values) => string.Concat(values);
    }
}
