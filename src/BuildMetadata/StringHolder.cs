namespace BuildMetadata
{
    /// <summary>
    /// Holder of a shared string (the id given to each detection technology's selectable value);
    /// never assigned, so readers get null.
    /// </summary>
    internal sealed class StringHolder
    {
        internal static string Instance;
    }
}
