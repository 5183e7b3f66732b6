namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// The show commands of ShowWindow.
	/// </summary>
	public enum ShowWindowOption
	{
		RESTORE = 9,
		Hide = 0,
		Show = 5,
		Restore = 9,
		SW_RESTORE = 9,
		SW_SHOWMAXIMIZED = 3,
	}
}
