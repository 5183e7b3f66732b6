/*
 * Takes a snapshot of a WPF window's position, size, native handle and window state into a
 * read-only value type, built through FromWindow.
 */
using System;
using System.Drawing;
using System.Windows;

namespace NormeRex.Desktop
{
    public struct WindowSpaceAndPlaceModel
    {
        private readonly Rectangle _windowRect;
        private readonly IntPtr _intPtr;
        /// <summary>
        /// This is the WPF System.Windows state enum, while Rectangle comes from System.Drawing.
        /// </summary>
        private readonly WindowState _state;


        public WindowSpaceAndPlaceModel(Rectangle windowRect, IntPtr intPtr, WindowState state)
        {
            _windowRect = windowRect;
            _intPtr = intPtr;
            _state = state;
        }

        public readonly Rectangle WindowRect => _windowRect;

        public readonly IntPtr IntPtr => _intPtr;

        public readonly WindowState State => _state;

        public static WindowSpaceAndPlaceModel FromWindow(Window baseWindow)
        {
            // Left, Top, Width and Height are doubles, and the int casts truncate toward zero, so
            // a Left of 100.7 becomes 100.
            return new WindowSpaceAndPlaceModel(
                    new Rectangle((int)baseWindow.Left, (int)baseWindow.Top, (int)baseWindow.Width, (int)baseWindow.Height)
                    , Native.Windows.GetHandler(baseWindow)
                    , baseWindow.WindowState);
        }
    }
}
