/*
 * Exposes one fixed release date through a static class.
 */
using System;

using NormeRex.PlugIns;

static class AssemblyParameters
{
    /// <summary>
    /// Static readonly, so it is set once at type initialization.
    /// </summary>
    public static readonly DateTime ReleaseDate = new DateTime(2024, 06, 27);
}
