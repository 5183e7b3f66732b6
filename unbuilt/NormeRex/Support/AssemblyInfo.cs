using System.Reflection;
using System;

[assembly: AssemblyCompany(@"NormeRex")]
[assembly: AssemblyCopyright(@"Copyright NormeRex")]
[assembly: System.Runtime.InteropServices.ComVisible(false)]
[assembly: AssemblyVersion("10.4.140.983")]
[assembly: AssemblyFileVersion("10.4.140.983")]
[assembly: AssemblyInformationalVersion("10.4.140.983 lib-.NETFramework,Version=v4.7.2")]

namespace NormeRex.Support
{
    static class BuildInfo
    {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
    }
    class AssemblyInfoAttribute : System.Attribute { public AssemblyInfoAttribute(string str) { } }
}
