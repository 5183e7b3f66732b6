/*
 * Snapshots a window's bounds, handle and state in an immutable struct. FromWindow builds one from
 * a WPF Window.
 */
using System;
using System.Drawing;
using System.Windows;

namespace NormeRex.Common.Desktop.WindowsSpaceAndPlaceHelpers
{
    public struct WindowSpaceAndPlaceModel
    {
        private readonly Rectangle _windowRect;

        private readonly IntPtr _intPtr;

        private readonly WindowState _state;

        public WindowSpaceAndPlaceModel(Rectangle windowRect, IntPtr intPtr, WindowState state)
        {
            this._windowRect = windowRect;
            this._intPtr = intPtr;
            this._state = state;
        }

        public Rectangle WindowRect => _windowRect;

        public IntPtr IntPtr => _intPtr;

        public WindowState State => _state;

        public static WindowSpaceAndPlaceModel FromWindow(Window baseWindow)
        {
            // The double bounds are cast to int, which drops fractions toward zero, so a Left of
            // 100.7 becomes 100.
            return new WindowSpaceAndPlaceModel(new Rectangle((int)baseWindow.Left, (int)baseWindow.Top, (int)baseWindow.Width, (int)baseWindow.Height), NativeMethods.GetHandler(baseWindow), baseWindow.WindowState);
        }
    }
}
