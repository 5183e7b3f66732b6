/*
 * Exposes a fixed build date set once by a static constructor, plus an attribute that keeps
 * nothing from its string argument.
 */
using System;

namespace A
{
    static class BuildInfo
    {
        public static readonly DateTime BuildDate;
        static BuildInfo()
        {
            BuildDate = new DateTime(year: 2024, month: 06, day: 27);
        }
    }


    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
