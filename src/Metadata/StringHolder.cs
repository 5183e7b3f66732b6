namespace Metadata
{
    /// <summary>
    /// Holder of a shared string; never assigned, so readers get null.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static string Value;
    }
}
