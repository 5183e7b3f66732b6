/*
 * Records a build date, fixed once by a static constructor, and defines an attribute that accepts
 * a string but stores nothing.
 */
using System;
namespace Metadata
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate;
        static BuildInfo()
        {
            BuildDate = new DateTime(2024, 06, 27);
        }
    }
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str) { }
    }
}
