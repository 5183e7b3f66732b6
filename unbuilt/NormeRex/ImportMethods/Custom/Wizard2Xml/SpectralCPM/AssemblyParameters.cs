using System;

/// <summary>
/// Contains project specific constants
/// </summary>
static class AssemblyParameters
{
    /// <summary>
    /// Release date of the source code (ISO-8601 Format: YYYY-MM-DD)
    /// </summary>
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
