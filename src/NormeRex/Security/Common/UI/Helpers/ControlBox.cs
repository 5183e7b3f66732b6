using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace NormeRex.Security.Common.UI.Helpers
{
    /// <summary>
    /// Shows or hides a window's maximize and minimize buttons by its window style; a window that has no handle
    /// yet gets the style once its handle is made.
    /// </summary>
    public static class ControlBox
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static void SetHasMaximizeButton(Window window, bool value)
        {
            SetStyle(window, WS_MAXIMIZEBOX, value);
        }

        public static void SetHasMinimizeButton(Window window, bool value)
        {
            SetStyle(window, WS_MINIMIZEBOX, value);
        }

        private static void SetStyle(Window window, int flag, bool value)
        {
            if (window == null)
                throw new ArgumentNullException(nameof(window));

            var handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero)
            {
                window.SourceInitialized += (sender, e) => SetStyle(window, flag, value);
                return;
            }

            int style = GetWindowLong(handle, GWL_STYLE);
            SetWindowLong(handle, GWL_STYLE, value ? style | flag : style & ~flag);
        }
    }
}
