/*
 * Declares an attribute whose single string argument is ignored, and a static class holding a
 * fixed build date.
 */
#region Using Directives

using System;

#endregion

namespace Helpers
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
