using System;

namespace Authorisation.UpgradeSteps
{
	internal static class VersionGreaterThan
	{
		/// <summary>
		/// Whether the first version is greater than the second (a null version is less than any other).
		/// </summary>
		internal static bool IsGreaterThan(Version first, Version second) => first > second;
	}
}
