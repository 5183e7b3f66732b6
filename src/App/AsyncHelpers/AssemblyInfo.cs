using System;
using System.Runtime.CompilerServices;

namespace App.AsyncHelpers
{
    internal class AssemblyInfoAttribute : System.Attribute { public AssemblyInfoAttribute(string str) { } }
    internal static class BuildStamp
    {public static readonly System.DateTime BuildDate = new DateTime(2024, 6, 27);}
}
