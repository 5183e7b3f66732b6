/*
 * Declares a build-date field and an attribute whose constructor takes a string but stores
 * nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Heatmap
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
