/*
 * Holds a fixed build date and an attribute that accepts a string argument but stores nothing.
 */
namespace App.PackageSignatures
{
    internal static class BuildInfo
    {
        public static readonly System.DateTime BuildDate =
            new System.DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
