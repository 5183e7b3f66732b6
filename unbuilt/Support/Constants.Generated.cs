/*
 * Holds a fixed build date and an attribute whose constructor takes a string argument and discards
 * it.
 */
using System;

namespace Support {
    internal static class BuildInfo
    {

        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
namespace Support
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
