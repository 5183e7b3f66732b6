using System;

namespace XmlTweaksSupport
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
namespace XmlTweaksSupport
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
