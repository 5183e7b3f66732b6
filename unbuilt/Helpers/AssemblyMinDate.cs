/*
 * Holds a fixed build date constant and an attribute that takes a string but keeps nothing.
 */
using System;

namespace Helpers
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate =
            new DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
