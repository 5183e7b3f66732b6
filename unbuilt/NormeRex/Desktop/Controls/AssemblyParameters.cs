/*
 * Exposes a fixed release date as a static read-only value.
 */
using System;

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
