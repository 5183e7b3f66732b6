/*
 * Keeps a fixed build date in a static field, and defines an attribute that takes one string.
 */
namespace CastHelpers
{
    using System;
    using System.Resources;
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
