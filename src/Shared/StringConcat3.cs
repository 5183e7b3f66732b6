/*
 * Joins three strings with +; under C# rules a null part counts as empty.
 */
namespace Shared
{
	sealed class StringConcat3
	{
		internal static string Concat(string first, string a, string b) => first + a + b;
	}
}
