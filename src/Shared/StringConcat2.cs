/*
 * Joins two strings with +; under C# rules a null part counts as empty.
 */
namespace Shared
{
	sealed class StringConcat2
	{
		internal static string Concat(string first, string a) => first + a;
	}
}
