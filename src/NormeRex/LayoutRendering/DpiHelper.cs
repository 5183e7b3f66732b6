using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace NormeRex.LayoutRendering
{
    /// <summary>
    /// Reads the screen device context to derive display scaling from the ratio of desktop to
    /// logical vertical resolution.
    /// </summary>
    public static class DpiHelper
    {
        public enum DeviceCap
        {
            VERTRES = 10,
            /// <summary>
            /// Current vertical resolution
            /// </summary>
            DESKTOPVERTRES = 117
        }

        /// <summary>
        /// This method returns the screen scaling factor based on the display settings.
        /// </summary>
        /// <returns>the screen scaling factor (values can be 1, 1.25, 1.5 and possibly more)</returns>
        public static float GetScreenScalingFactor()
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr hdc = g.GetHdc();
                int logicalScreenHeight = GetDeviceCaps(hdc, (int)DeviceCap.VERTRES);
                int physicalScreenHeight = GetDeviceCaps(hdc, (int)DeviceCap.DESKTOPVERTRES);
                g.ReleaseHdc(hdc);
                // Example: a desktop height of 1350 over a logical height of 1080 gives 1.25.
                return (float)(physicalScreenHeight) / logicalScreenHeight;
            }
        }

        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
    }
}
