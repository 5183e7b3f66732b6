/*
 * Holds a static release date value for the assembly.
 */
using System;

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new(2024, 6, 27); 
}
