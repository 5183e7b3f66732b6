/*
 * Joins four strings with +; under C# rules a null part counts as empty.
 */
using System.CodeDom.Compiler;

namespace Shared
{
	sealed class StringConcat4
	{
		internal static string Concat(string first, string a, string b, string c) => first + a + b + c;
	}
}
