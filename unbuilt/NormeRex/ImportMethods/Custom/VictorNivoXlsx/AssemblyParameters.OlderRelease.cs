/*
 * Exposes one fixed release date as a static read-only value.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2019, 01, 31);
}
