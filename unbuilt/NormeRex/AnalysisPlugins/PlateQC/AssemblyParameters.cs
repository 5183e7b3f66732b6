/*
 * Exposes one fixed release date as a shared, read-only static value.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
