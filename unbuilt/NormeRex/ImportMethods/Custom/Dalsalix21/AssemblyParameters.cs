/*
 * Holds a single fixed release date as a read-only static value.
 */
using System;

internal static class AssemblyParameters
{
    /// <summary>
    /// Set once when the class initialises, so every read returns the same value.
    /// </summary>
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
