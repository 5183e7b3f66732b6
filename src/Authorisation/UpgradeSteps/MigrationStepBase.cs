/*
 * Base for versioned migration steps: each declares a minimum and a highest version, and
 * IsApplicableTo checks a version against them before Apply runs.
 */
using System;

namespace Authorisation.UpgradeSteps
{
	internal abstract class MigrationStepBase
	{
		protected abstract Version MinimumVersion { get; }

		protected abstract Version HighestVersion { get; }

		public bool IsApplicableTo(Version version)
		{
			return IsInVersionRange(version);
		}

		public abstract void Apply();

		private bool IsInVersionRange(Version version)
		{
			// Null bounds and a null version all become 0.0, so a null input is compared as 0.0
			// against both bounds.
			Version minimumVersion = MinimumVersion ?? new Version(0, 0);
			if (VersionLessOrEqual.IsLessOrEqual(minimumVersion, version ?? new Version(0, 0)))
			{
				return VersionGreaterThan.IsGreaterThan(HighestVersion ?? new Version(0, 0), version ?? new Version(0, 0));
			}
			return false;
		}
	}
}
