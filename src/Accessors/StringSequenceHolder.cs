namespace Accessors
{
    /// <summary>
    /// Shared slot for a sequence of names; while it is unset (null) a consumer uses its defaults.
    /// </summary>
    internal sealed class StringSequenceHolder
    {
        internal static System.Collections.Generic.IEnumerable<string> StringSequence;
    }
}
