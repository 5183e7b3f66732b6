namespace SecuritySetup
{
    /// <summary>
    /// Static values the wizard's classes read (written for their callers): the default domain an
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
    /// <summary> The exception the App's debug lines carry (none). </summary>
    internal sealed class LastErrorHolder
    {
        internal static System.Exception LastError;
    }

    /// <summary> The App's error handler's type tests: each gives the exception as its type, or null when it is of another. </summary>
    internal static class UserMessageExceptionCaster
    {
        internal static NormeRex.ApplicationUserMessageException AsUserMessageException(System.Exception exception) => exception as NormeRex.ApplicationUserMessageException;
    }

    internal static class InvocationExceptionCaster
    {
        internal static System.Reflection.TargetInvocationException TryCast(System.Exception exception) => exception as System.Reflection.TargetInvocationException;
    }

    internal static class MissingDependencyCaster
    {
        internal static NormeRex.MissingDependencyException TryCast(System.Exception exception) => exception as NormeRex.MissingDependencyException;
    }
    /// <summary> The configuration RestoreBackupStep gives back as the imported one when the user goes back (none). </summary>
    internal sealed class SecurityConfigHolder
    {
        internal static NormeRex.Desktop.Security.SecurityConfiguration SecurityConfig;
    }
}
