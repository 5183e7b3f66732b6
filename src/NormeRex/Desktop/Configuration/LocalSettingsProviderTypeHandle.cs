namespace NormeRex.Desktop.Configuration
{
    /// <summary>
    /// Returns the runtime type handle of <see cref="LocalSettingsProvider"/>, the sender of the settings' change events.
    /// </summary>
    internal sealed class LocalSettingsProviderTypeHandle
    {
        internal static System.RuntimeTypeHandle GetTypeHandle()
        {
            return typeof(LocalSettingsProvider).TypeHandle;
        }
    }
}
