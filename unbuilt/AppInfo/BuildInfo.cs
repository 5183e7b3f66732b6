using System;

namespace AppInfo
{
    /// <summary>
    /// The build date of the assembly
    /// </summary>
    static class BuildInfo
    {
        /// <summary>
        /// The build date
        /// </summary>
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }

    /// <summary>
    /// Informational assembly attribute not used in code.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted and discarded, so the attribute carries no state at run time.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
