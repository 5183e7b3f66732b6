namespace NormeRex.Desktop.Security.ConfigurationSummary
{
    /// <summary>
    /// Holder of the exception the App's debug logs carry; never assigned, so it stays null.
    /// </summary>
    internal sealed class ExceptionHolder
    {
        internal static System.Exception LastException;
    }

    /// <summary>
    /// Holder of the owner of the licence messages shown at start-up; never assigned, so they show
    /// without an owner (no window is open yet).
    /// </summary>
    internal sealed class WindowHolder
    {
        internal static System.Windows.Window MainWindow;
    }
}
