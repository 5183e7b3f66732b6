namespace SecuritySetup
{
    /// <summary>
    /// Static values the wizard's classes read (written for their callers, issue 16): the default domain an
    /// identity name is corrected with (none: the name's own or the machine's).
    /// </summary>
    internal sealed class LastStringHolder
    {
        internal static string Value;
    }
}
