namespace NormeRex.Desktop.Native
{
	/// <summary>
	/// Options of a registry key created by RegCreateKeyEx.
	/// </summary>
	public enum RegOption
	{
		NonVolatile = 0x0000,
	}
}
