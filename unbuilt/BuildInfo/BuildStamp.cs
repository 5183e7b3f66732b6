/*
 * Keeps a fixed build date in a static field and declares an attribute that takes one string
 * argument.
 */
namespace BuildInfo
{
    static class BuildStamp
    {
        public static readonly System.DateTime BuildDate = new System.DateTime(2024, 06, 27);

    }
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
