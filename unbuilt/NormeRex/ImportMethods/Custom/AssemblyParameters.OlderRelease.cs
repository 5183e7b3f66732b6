using System;

/// <summary>
/// Contains parameters for a custom plugin.
/// </summary>
internal static class AssemblyParameters
{
     /// <summary>
     /// Release date of this custom plugin, fixed at compile time.
     /// </summary>
     public static readonly DateTime ReleaseDate = new DateTime(2019, 01, 31);
}
