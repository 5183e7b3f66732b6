using System;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// Takes a string argument only so it can be applied with text; the value is discarded.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        // ReSharper disable once UnusedParameter.Local
        public AssemblyInfoAttribute(string str) { }
    }
}

static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
}
