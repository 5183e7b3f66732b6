namespace App.PackageSignatures
{
	/// <summary>
	/// Holder of the title of the error messages and the tooltip of the running-window items; never assigned, so
	/// it stays null (the error message then takes its default title).
	/// </summary>
	internal sealed class StringHolder
	{
		internal static string Value;
	}
}
