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
	}
}
