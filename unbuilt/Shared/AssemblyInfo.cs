using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

// Let the build number and revision be generated.
[assembly: AssemblyVersion("10.4.140.*")]

#pragma warning disable
[assembly: Shared.AssemblyInfo("AssemblyDescription(\"\")")]
[assembly: Shared.AssemblyInfo("AssemblyCulture(\"\")")]

namespace Shared
{
    class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }
    internal static class BuildInfo {
        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);
    }
}
#pragma warning restore
