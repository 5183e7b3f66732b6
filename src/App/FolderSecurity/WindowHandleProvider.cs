using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;

namespace App.FolderSecurity
{
    /// <summary>
    /// The window that owns a dialog, from what callers pass as its owner: the window itself, or
    /// the handle of one of the application's windows (null for anything else).
    /// </summary>
    internal static class WindowHandleProvider
    {
        public static Window RetrieveRef(object owner)
        {
            if (owner is Window window)
                return window;

            if (owner is IntPtr handle && handle != IntPtr.Zero && Application.Current != null)
                return Application.Current.Windows.Cast<Window>().FirstOrDefault(w => new WindowInteropHelper(w).Handle == handle);

            return null;
        }
    }
}
