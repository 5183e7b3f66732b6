/// <summary>
/// Whether two strings are the same, character for character (as the == operator of strings).
/// </summary>
public static class StringEqualityHelper
{
	public static bool AreEqual(string value, string expected)
	{
		return value == expected;
	}
}
