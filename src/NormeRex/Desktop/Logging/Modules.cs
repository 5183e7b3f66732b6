namespace NormeRex.Desktop.Logging
{
	/// <summary>
	/// The modules of the desktop that name themselves in the entries they write.
	/// </summary>
	public static class Modules
	{
		public const string DataImport = "DataImport";
	}
}
