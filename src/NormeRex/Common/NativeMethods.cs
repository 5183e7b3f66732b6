using System;
using System.Runtime.InteropServices;

namespace NormeRex.Common
{
    internal static class NativeMethods
    {
        /// <summary>
        /// The show commands of ShowWindow.
        /// </summary>
        internal enum ShowWindowOption
        {
            Restore = 9,
        }

        /// <summary>
        /// Nonzero when the window is minimized.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowOption nCmdShow);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
