namespace SecuritySetup
{
    /// <summary>
    /// Static values the wizard's classes read (written for their callers, issue 16): the default domain an
    /// identity name is corrected with (none: the name's own or the machine's), and those below.
    /// </summary>
    internal sealed class LastStringHolder
    {
        internal static string Value;
    }

    /// <summary> The link actions of the wizard's message boxes (none). </summary>
    internal sealed class CallbacksHolder
    {
        internal static System.Action[] Callbacks;
    }

    /// <summary> The options the wizard's notices override (none: the service's own). </summary>
    internal sealed class NotificationOptionsHolder
    {
        internal static NormeRex.PlugIns.Notifications.NotificationOptions NotificationOptions;
    }
}
