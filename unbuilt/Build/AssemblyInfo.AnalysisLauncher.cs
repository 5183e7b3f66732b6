/*
 * Declares an attribute that accepts a string and ignores it, plus a static class holding a fixed
 * build date.
 */
using System;
using GalaSoft.MvvmLight;

namespace Build
{
    internal class AssemblyInfoAttribute : Attribute
    {
        #pragma warning disable S3218, S1144, S1450, S3426
        public AssemblyInfoAttribute(string str) { }
    }

    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
}
