namespace NormeRex.Desktop.Explorer.ViewModels
{
    /// <summary>
    /// Reads the welcome page's configuration: the welcome text the main window hands it
    /// (the logged-in user's greeting).
    /// </summary>
    internal static class ConfigurationReader
    {
        /// <summary>
        /// The text the welcome page is configured with, or null when the configuration is not one.
        /// </summary>
        internal static string DesktopExplorerPath(object configuration)
        {
            return configuration as string;
        }
    }

    /// <summary>
    /// The welcome page's header from its configuration.
    /// </summary>
    internal static class DesktopExplorerConfiguration
    {
        internal static string Header(object configuration)
        {
            return ConfigurationReader.DesktopExplorerPath(configuration);
        }
    }
}
