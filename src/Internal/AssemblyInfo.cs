using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

using Internal;

[ assembly: AssemblyVersion( "10.4.140.983" ) ]
[ assembly: AssemblyInfo( "NormeRex.PlugIns.Configuration" ) ]
[ assembly: AssemblyCulture( "" ) ]
[ assembly: ComVisible( false ) ]
[ assembly: AssemblyFileVersion( "10.4.140.983" ) ]

namespace Internal
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
        }
    }

    internal static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime( 2024, 6, 27 );
    }
}
