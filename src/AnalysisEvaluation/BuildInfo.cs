/*
 * Exposes a fixed release date as a read-only static field.
 */
using System;

namespace AnalysisEvaluation
{
	internal static class BuildInfo
	{
		public static readonly DateTime ReleaseDate = new DateTime(2024, 6, 27);
	}
}
