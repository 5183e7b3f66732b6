using System;

/// <summary>
/// Compares command-line and setting values without regard to case.
/// </summary>
public static class StringEqualityHelper
{
	public static bool AreEqual(string value, string expected)
	{
		return string.Equals(value, expected, StringComparison.OrdinalIgnoreCase);
	}
}
