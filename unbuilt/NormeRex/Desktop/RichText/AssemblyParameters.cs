/*
 * Exposes a single fixed date as a static read-only field.
 */
using System;

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
