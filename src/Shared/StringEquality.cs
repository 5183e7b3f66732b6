/*
 * Compares with == on strings, which is ordinal and case-sensitive, so two nulls are equal.
 */
namespace Shared
{
	sealed class StringEquality
	{
		internal static bool AreEqual(string first, string a) => first == a;
	}
}
