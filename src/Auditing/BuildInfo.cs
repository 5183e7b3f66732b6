/*
 * Exposes a fixed build date as a static field and declares an attribute type taking one string.
 */
using System;

namespace Auditing
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
