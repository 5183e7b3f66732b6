using System;
using System.Runtime.InteropServices;

namespace ContextMenuOperations
{
    /// <summary>
    /// Tells the Windows shell that a file was created or deleted, so that open folder windows
    /// refresh. There is no shell to tell on other systems.
    /// </summary>
    internal static class ShellNotifier
    {
        private const int SHCNF_PATHW = 5;
        private const int SHCNF_FLUSH = 4096;

        internal enum ShellChangeEvent
        {
            ItemCreated = 2,
            ItemDeleted = 4,
        }

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        internal static void NotifyShell(string filePath, ShellChangeEvent changeEvent)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            IntPtr path = Marshal.StringToHGlobalUni(filePath);
            try
            {
                // The flush flag makes the shell handle the notification before the call returns,
                // so the path can be freed right after.
                SHChangeNotify((int)changeEvent, SHCNF_FLUSH | SHCNF_PATHW, path, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(path);
            }
        }
    }
}
