/*
 * Holds a fixed release-date constant and an attribute type whose constructor takes one string.
 */
namespace App.LayoutRendering
{
    internal static class VersionStamp
    {
        public static readonly System.DateTime ReleaseDate = new System.DateTime(2024, 6, 27);
    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
