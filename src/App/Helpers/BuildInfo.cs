/*
 * Holds a fixed build date value and an attribute type whose constructor accepts a string but
 * stores nothing.
 */
using System;

namespace App.Helpers
{
    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

}
