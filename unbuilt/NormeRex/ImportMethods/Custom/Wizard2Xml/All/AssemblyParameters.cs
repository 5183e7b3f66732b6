/*
 * Sets assembly version attributes and keeps a fixed, read-only release date.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
