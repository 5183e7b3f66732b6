/*
 * Holds a fixed build-date stamp and an attribute that accepts a string argument but ignores it.
 */
using System;
using System.Resources;
using NormeRex;

namespace Support
{
    internal static class BuildStamp
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}

namespace Support
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
