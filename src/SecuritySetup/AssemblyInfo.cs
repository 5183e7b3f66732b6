using System;

//// ReSharper disable once CheckNamespace
namespace SecuritySetup
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
