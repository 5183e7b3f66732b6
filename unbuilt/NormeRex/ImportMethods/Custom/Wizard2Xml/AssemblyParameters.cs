/*
 * Holds a fixed release date as a static read-only DateTime.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
