using System;
using System.Runtime.InteropServices;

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
	}
}
