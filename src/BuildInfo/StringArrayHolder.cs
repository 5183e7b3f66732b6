namespace BuildInfo
{
    /// <summary>
    /// Shared slot the series editor's layout context reads: the values handed to the sample table builder as the
    /// current ones; unset (null), the builder makes the default values from the layout.
    /// </summary>
    internal sealed class StringArrayHolder
    {
        internal static string[] Names;
    }
}
