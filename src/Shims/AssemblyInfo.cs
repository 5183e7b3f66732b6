using System;
using Shims;
[assembly: Shims.AssemblyInfoAttribute(".NETFramework,Version=v4.7.2")]
#nullable disable
namespace Shims
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate =
            new DateTime(2024, 6, 27);
    }
}

namespace Shims
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
