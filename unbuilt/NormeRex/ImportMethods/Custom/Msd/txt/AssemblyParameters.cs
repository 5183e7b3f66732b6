using System;

// ReSharper disable once CheckNamespace
internal static class AssemblyParameters
{
    /// <summary>
    /// Fixed release date of this import assembly, kept as a constant rather than read from the
    /// build.
    /// </summary>
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
