namespace Converters {
    internal static class BuildInfo {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
    }
    
    internal class AssemblyInfoAttribute : System.Attribute {
        
        public AssemblyInfoAttribute(string str) { }
    }
}
