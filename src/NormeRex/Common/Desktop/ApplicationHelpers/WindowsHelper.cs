using System.Windows;

namespace NormeRex.Common.Desktop.ApplicationHelpers
{
    /// <summary>
    /// Helpers for windows and the use of the system for maintaining
    /// the state of windows.
    /// </summary>
    public static class WindowsHelper
    {
        /// <summary>
        /// Make sure the given window goes in front of other windows when it finishes 
        /// loading.
        ///
        /// This is a common pattern for dialogs where you might need to make sure
        /// the user is well aware there is a dialog.
        /// </summary>
        /// <param name="window"></param>
        public static void ForceWindowForegroundOnLoaded(Window window)
        {
            // Topmost is set before the window loads so it appears above other windows, and it is
            // cleared again in the Loaded handler.
            window.Topmost = true;
            RoutedEventHandler onLoaded = null;
            // The handler is assigned to a variable first so the lambda can refer to itself when
            // it unsubscribes.
            onLoaded = (sender, args) =>
            {
                // Activate the window
                window.Activate();

                // Do not override user's better judgement
                window.Topmost = false;

                // Will not happen again
                window.Loaded -= onLoaded;
            };
            window.Loaded += onLoaded;
        }
    }
}
