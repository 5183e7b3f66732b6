using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;

namespace CommonHelpers
{
    internal static class BuildInfo
    {
        //*****************************************************************
        ///<summary>
        ///Holds the release date of the project.
        ///</summary>
        //*****************************************************************
        public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
    }

    [SuppressMessage("Sonar", "S3903:Types should be defined in named namespaces", Justification = "Generated source file.")]
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
