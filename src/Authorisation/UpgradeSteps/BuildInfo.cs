/*
 * Holds one fixed build date as a static read-only field.
 */
using System;

namespace Authorisation.UpgradeSteps
{
	internal static class BuildInfo
	{
		public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
	}
}
