/*
 * Declares an attribute whose constructor ignores its string argument.
 */
namespace Helpers
{
	internal class AssemblyInfoAttribute: System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
