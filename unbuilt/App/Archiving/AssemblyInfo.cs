using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

[assembly: ComVisible(false)]

namespace App.Archiving
{
    /// <summary>
    /// A simple static container for build information.
    /// </summary>
    static class BuildInfo
    {
        public static readonly DateTime BuildDate = new DateTime(
            2024, 6, 27);
    }
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute ( string str )
        {
        }
    }
}
