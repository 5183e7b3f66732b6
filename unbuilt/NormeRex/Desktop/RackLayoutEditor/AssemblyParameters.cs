/*
 * Holds a fixed release date value for the assembly.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2019, 1, 31);
}
