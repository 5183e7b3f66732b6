namespace NormeRex.Packages
{
	/// <summary>
	/// Holder of the name given to an unpacked package's nested sandbox; never assigned, so it
	/// stays null and the sandbox picks its own name.
	/// </summary>
	internal sealed class StringHolder
	{
		internal static string Text;
	}
}
