/*
 * Sets the assembly and file version attributes and exposes a fixed release date.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]

internal static class AssemblyParameters {
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
