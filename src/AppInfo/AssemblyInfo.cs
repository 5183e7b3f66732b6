using System;

namespace AppInfo
{
    internal static class BuildStamp
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
