/*
 * Exposes one fixed DateTime as a static read-only release date.
 */
using System;

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
