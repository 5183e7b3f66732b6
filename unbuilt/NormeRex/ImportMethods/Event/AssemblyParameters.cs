using System;

using System.Reflection;

[assembly: AssemblyCompany("Contoso Labs")]
[assembly: AssemblyProduct("NormeRex Desktop")]
[assembly: AssemblyCopyright("Copyright © Contoso Labs 2023")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]

/// <summary>
/// Holds the release date as a constant value for code in this assembly.
/// </summary>
internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
