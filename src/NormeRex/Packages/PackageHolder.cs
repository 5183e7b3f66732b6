namespace NormeRex.Packages
{
	using PlugIns.Packages;

	/// <summary>
	/// Holder of the package handed back when a package file cannot be unpacked; never assigned,
	/// so it stays null.
	/// </summary>
	internal sealed class PackageHolder
	{
		internal static IAssayPackage Instance;
	}
}
