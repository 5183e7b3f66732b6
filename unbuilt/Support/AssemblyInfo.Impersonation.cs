/*
 * Declares build-support types: an assembly-level attribute that takes a version string, and a
 * static build date.
 */
using System;
using Support;

[assembly: AssemblyInfo(NormeRex.Version.AssemblyInformationalVersion)]

namespace Support
{
    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {  }
    }
}
