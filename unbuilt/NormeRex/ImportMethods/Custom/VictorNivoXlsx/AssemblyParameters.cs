/*
 * Sets the assembly's product, title and version attributes and exposes a fixed release date as a
 * static field.
 */
using System;
using System.Reflection;

[assembly: AssemblyProduct("VictorNivoXlsx")]
[assembly: AssemblyTitle("VictorNivoXlsx")]
[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyInformationalVersion("10.4.140.983")]

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
