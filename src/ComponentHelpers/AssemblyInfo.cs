using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace ComponentHelpers {
    internal static class BuildInfo {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }
    internal class AssemblyInfoAttribute : Attribute { 
        public AssemblyInfoAttribute(String str) { }   
    }
}
