/*
 * Exposes a fixed release date for the assembly as a static read-only value.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2019, 1, 31);
}
