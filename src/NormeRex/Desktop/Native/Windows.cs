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

		private const int AccentEnableBlurBehind = 3;
		private const int WindowCompositionAccentPolicy = 19;

		[StructLayout(LayoutKind.Sequential)]
		private struct AccentPolicy
		{
			public int AccentState;
			public int AccentFlags;
			public int GradientColor;
			public int AnimationId;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct WindowCompositionAttributeData
		{
			public int Attribute;
			public IntPtr Data;
			public int SizeOfData;
		}

		[DllImport("user32.dll")]
		private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

		/// <summary>
		/// Blurs what lies behind the window (the accent policy of Windows 10's window composition), so that a window with
		/// a see-through background shows the blurred screen beneath it.
		/// </summary>
		public static void BlurBackground(Window window)
		{
			var accent = new AccentPolicy { AccentState = AccentEnableBlurBehind };
			var accentSize = Marshal.SizeOf(accent);
			var accentPointer = Marshal.AllocHGlobal(accentSize);
			try
			{
				Marshal.StructureToPtr(accent, accentPointer, false);
				var data = new WindowCompositionAttributeData
				{
					Attribute = WindowCompositionAccentPolicy,
					SizeOfData = accentSize,
					Data = accentPointer
				};
				SetWindowCompositionAttribute(new WindowInteropHelper(window).EnsureHandle(), ref data);
			}
			finally
			{
				Marshal.FreeHGlobal(accentPointer);
			}
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>The index of a window's owner for Get/SetWindowLong.</summary>
		private const int GWL_HWNDPARENT = -8;

		/// <summary>
		/// Makes a window of another thread (a popup running its own dispatcher) owned by the given window, so that it stays
		/// above it and goes with it.
		/// </summary>
		public static void SetOwnerWindowMultithread(IntPtr windowHandle, IntPtr ownerHandle)
		{
			SetWindowLong(windowHandle, GWL_HWNDPARENT, ownerHandle.ToInt32());
		}
	}
}
