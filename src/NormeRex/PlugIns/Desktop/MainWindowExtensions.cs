/*
 * Reads Title through the window's WPF Dispatcher, giving null when the main window or its Self is
 * null.
 */
namespace NormeRex.PlugIns.Desktop
{
    public static class MainWindowExtensions
    {
        public static string GetTitle(this IMainWindow mainWindow) => 
            mainWindow?.Self?.Dispatcher.Invoke(() => mainWindow.Title);
    }
}
