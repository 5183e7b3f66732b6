/*
 * Holds a static build-date field and an attribute whose constructor ignores its string argument.
 */
namespace Support
{
    static class BuildInfo
    {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27, 0, 0, 0);
    }
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
