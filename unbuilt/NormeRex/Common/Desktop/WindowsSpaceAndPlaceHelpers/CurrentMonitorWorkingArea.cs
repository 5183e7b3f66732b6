/*
 * Captures the edges of the working area of the monitor that Screen.FromHandle picks for a window.
 * The constructor is private, so CalculateWorkingArea is the only way to create one.
 */
using System;
using System.Windows.Forms;

namespace NormeRex.Common.Desktop.WindowsSpaceAndPlaceHelpers
{
    public class CurrentMonitorWorkingArea
    {
        private CurrentMonitorWorkingArea()
        {
        }

        public int Top { get; private set; }

        public int Left { get; private set; }

        public int Bottom { get; private set; }

        public int Right { get; private set; }

        public static CurrentMonitorWorkingArea CalculateWorkingArea(IntPtr windowHandle)
        {
            var screen = Screen.FromHandle(windowHandle);
            // The values are copied once. Right and Bottom follow Rectangle, so a 1920-wide area
            // starting at 0 gives a Right of 1920.
            var currentWorkingArea = new CurrentMonitorWorkingArea
            {
                Left = screen.WorkingArea.Left,
                Right = screen.WorkingArea.Right,
                Top = screen.WorkingArea.Top,
                Bottom = screen.WorkingArea.Bottom
            };
            return currentWorkingArea;
        }
    }
}
