/*
 * Sets the assembly version attribute and holds a fixed release date in a static class visible
 * only inside this assembly.
 */
using System;
using System.Reflection;

#region Assembly Attributes

[assembly: AssemblyVersion("10.4.140.983")]

#endregion Assembly Attributes

#region Assembly Parameters

internal static class AssemblyParameters
{
	#region Constants

	public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);

	#endregion Constants
}

#endregion Assembly Parameters
