using System;

namespace Authorisation.UpgradeSteps
{
	internal static class VersionLessOrEqual
	{
		/// <summary>
		/// Whether the first version is less than or equal to the second (a null version is less than any other).
		/// </summary>
		internal static bool IsLessOrEqual(Version first, Version second) => first <= second;
	}
}
