namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// The window placed before by SetWindowPos (hWndInsertAfter) to move a window into or out of
	/// the topmost band.
	/// </summary>
	public enum SetWindowPosZOrderOptions
	{
		Topmost = -1,
		NoTopmost = -2,
	}
}
