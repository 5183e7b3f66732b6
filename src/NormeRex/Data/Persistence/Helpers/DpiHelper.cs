/*
 * Measures the Windows display scaling by comparing the screen's physical and logical vertical
 * resolution through GDI.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace NormeRex.Data.Persistence.Helpers
{
    public static class DpiHelper
    {
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
        }

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static float GetScreenScalingFactor()
        {
            // A handle of IntPtr.Zero gives a Graphics object for the whole desktop.
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr hdc = graphics.GetHdc();
                try
                {
                    var logicalScreenHeight = GetDeviceCaps(hdc, (int)DeviceCap.VERTRES);
                    var physicalScreenHeight = GetDeviceCaps(hdc, (int)DeviceCap.DESKTOPVERTRES);

                    // Float division keeps the fraction: 1440 physical over 960 logical rows gives
                    // 1.5.
                    var screenScalingFactor = (float)physicalScreenHeight / logicalScreenHeight;

                    return screenScalingFactor;
                }
                finally
                {
                    // The device context from GetHdc must be released before the Graphics object
                    // is disposed.
                    graphics.ReleaseHdc(hdc);
                }
            }
        }
    }
}
