/*
 * Provides a fixed build date and an attribute whose constructor discards its string argument.
 */
namespace AppMetadata
{
	static class BuildInfo
	{
		public static readonly System.DateTime BuildDate = new System.DateTime(2024, 6, 27);
	}

	class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
