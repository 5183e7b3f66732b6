using System;
using Accessors;

[assembly: AssemblyInfo("10.4.140.983")]

[assembly: System.Reflection.AssemblyVersion("10.4.140.983")]

internal static class AssemblyParameters
{
    public static readonly DateTime ReleaseDate = new DateTime( 2024, 6, 27 );
}

namespace Accessors
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
        }
    }
}
