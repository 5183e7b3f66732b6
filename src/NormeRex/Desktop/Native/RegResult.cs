namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Disposition RegCreateKeyEx reports: whether the key was created or already stood.
	/// </summary>
	public enum RegResult
	{
		CreatedNewKey = 0x0001,
		OpenedExistingKey = 0x0002,
	}
}
