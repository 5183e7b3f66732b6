using System;

namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// The flags of SetWindowPos.
	/// </summary>
	[Flags]
	public enum SetWindowPosFlags : uint
	{
		/// <summary>
		/// Keeps the current size (the width and height are ignored).
		/// </summary>
		SWP_NOSIZE = 0x0001,

		/// <summary>
		/// Shows the window.
		/// </summary>
		SWP_SHOWWINDOW = 0x0040,

		/// <summary>
		/// Keeps the current position (x and y are ignored).
		/// </summary>
		SWP_NOMOVE = 0x0002,
	}
}
