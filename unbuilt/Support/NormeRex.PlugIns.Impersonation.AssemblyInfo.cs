#pragma warning disable
[assembly: System.Reflection.AssemblyVersionAttribute("10.4.140.983")]
[assembly: System.Reflection.AssemblyFileVersionAttribute("10.4.140.983")]
namespace Support {
    internal static class BuildInfo {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
    }
}
