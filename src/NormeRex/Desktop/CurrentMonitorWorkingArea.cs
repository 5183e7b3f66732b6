/*
 * Reads the working area of the screen that holds a given window, the desktop region left after
 * taskbars and docked bars, as four edge coordinates. The private constructor means
 * CalculateWorkingArea is the only way to get one.
 */
using System;
using System.Windows.Forms;

namespace NormeRex.Desktop
{
    /// <summary>
    /// 窗口所在屏幕可用的大小
    /// </summary>
    public class CurrentMonitorWorkingArea
    {
        private CurrentMonitorWorkingArea() { }

        /// <summary>
        /// Top 
        /// </summary>
        public int Top { get; private set; }

        /// <summary>
        /// Left
        /// </summary>
        public int Left { get; private set; }

        /// <summary>
        /// Bottom
        /// </summary>
        public int Bottom { get; private set; }

        /// <summary>
        /// Right 
        /// </summary>
        public int Right { get; private set; }

        public static CurrentMonitorWorkingArea CalculateWorkingArea(IntPtr windowHandle)
        {
            // Screen.FromHandle picks the monitor holding the largest part of the window, so a
            // window spanning two monitors gets the bounds of the one with most of it.
            var screen = Screen.FromHandle(windowHandle);

            return new CurrentMonitorWorkingArea()
            {
                Left = screen.WorkingArea.Left,
                Right = screen.WorkingArea.Right,
                Top = screen.WorkingArea.Top,
                Bottom = screen.WorkingArea.Bottom,
            };
        }
    }
}
