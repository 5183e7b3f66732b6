/*
 * Holds one read-only release date for the assembly, as a static field.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2021, 3, 31);
}
