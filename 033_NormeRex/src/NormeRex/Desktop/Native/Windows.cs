using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Window functions of user32.
	/// </summary>
	public static class Windows
	{
		/// <summary>
		/// Nonzero when the window is minimized.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, ShowWindowOption nCmdShow);

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags uFlags);

		/// <summary>
		/// The window's handle (zero while the window has none yet).
		/// </summary>
		public static IntPtr GetHandler(Window window)
		{
			return new WindowInteropHelper(window).Handle;
		}

		[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		/// <summary>
		/// Called for each top-level window of a thread; false stops the enumeration.
		/// </summary>
		public delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

		/// <summary>
		/// Moves the window into or out of the topmost band, keeping its place and size.
		/// </summary>
		public static bool SetWindowZOrder(IntPtr hWnd, SetWindowPosZOrderOptions zOrder)
		{
			return SetWindowPos(hWnd, new IntPtr((int)zOrder), 0, 0, 0, 0, SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOMOVE);
		}

		/// <summary>
		/// Topmost first, then restored if minimized and moved to the foreground, then back to
		/// non-topmost, so the window comes to the front without staying above other applications.
		/// </summary>
		public static void BringDialogToFront(Window window)
		{
			IntPtr handle = new WindowInteropHelper(window).EnsureHandle();
			SetWindowZOrder(handle, SetWindowPosZOrderOptions.Topmost);
			if (IsIconic(handle) != 0)
			{
				ShowWindow(handle, ShowWindowOption.Restore);
			}
			SetForegroundWindow(handle);
			SetWindowZOrder(handle, SetWindowPosZOrderOptions.NoTopmost);
		}
	}
}
