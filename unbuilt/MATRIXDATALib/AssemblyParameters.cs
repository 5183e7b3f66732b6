using System;

[assembly: CLSCompliant(true)]
/// <summary>
/// Holds assembly-wide values; the release date shown to users is expressed in GMT.
/// </summary>
internal static class AssemblyParameters
{
	/// <summary>
	/// Displayed release date (GMT).
	/// </summary>
	public static readonly DateTime ReleaseDate = new DateTime(2019, 1, 31);
}
