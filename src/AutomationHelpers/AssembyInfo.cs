/*
 * Holds a fixed build date and an attribute whose string argument is discarded.
 */
using System;

namespace AutomationHelpers
{

    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);
    }

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
