namespace CellFormatters
{
    using System;

    /// <summary>
    /// Marker attribute; the constructor ignores its string argument, so applying it records
    /// nothing readable at run time.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str) { }
    }

    internal static class BuildStamp
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
