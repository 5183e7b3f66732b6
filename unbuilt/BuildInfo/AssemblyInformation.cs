/*
 * Provides a fixed build date and an attribute that takes one string.
 */
namespace BuildInfo
{
    using System;

    internal static class BuildStamp
    {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : Attribute
    {
	    /// <summary>
	    /// The argument is not stored, so the attribute exposes no value.
	    /// </summary>
	    public AssemblyInfoAttribute(String str) { }
    }
}
