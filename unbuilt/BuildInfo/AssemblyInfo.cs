using System;

namespace BuildInfo
{
    internal static class BuildStamp
    {
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
