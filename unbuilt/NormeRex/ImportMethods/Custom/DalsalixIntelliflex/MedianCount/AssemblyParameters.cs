/*
 * Holds a fixed release date for the assembly as a static value.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
