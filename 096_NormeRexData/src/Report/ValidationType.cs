using System;

namespace NormeRex.Data.Report
{
	/// <summary>
	/// The kind of check a table condition (<see cref="ITableCondition"/>) makes.
	/// </summary>
	[Serializable]
	public enum ValidationType
	{
		/// <summary>The condition checks a curve fit of the source matrix.</summary>
		Fit,
	}
}
