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

		/// <summary>The condition's expression is checked once on the whole matrix.</summary>
		MatrixValidation,

		/// <summary>The condition's expression is checked on each replicate.</summary>
		ReplicateValidation,

		/// <summary>The condition's expression is checked on each sample.</summary>
		PerSampleValidation,

		/// <summary>A failed condition is reported as an error (the type new conditions of the transform editor get).</summary>
		Error,
	}
}
