/*
 * Declares a fixed build date and an attribute whose string argument is ignored.
 */
using System;

namespace Build
{
    static class BuildInfo { public static readonly DateTime BuildDate = new DateTime(2024, 6, 27); }
    class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(String str) { } }
}
